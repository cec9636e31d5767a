/// <summary>
/// Shows or hides one of the menu's popups by its type.
/// </summary>
public class PopupManager : SingletonBase<PopupManager>
{
	public void ShowPopup(bool show, Utils.Popups popupType)
	{
		MenuHandler menuHandler = FindObjectOfType<MenuHandler>();
		Popup popup = menuHandler.GetPopup(popupType);
		if (show)
		{
			menuHandler.ShowPopup(popup);
		}
		else
		{
			popup.Hide();
		}
	}
}
