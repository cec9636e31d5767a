/// <summary>
/// Shows or hides one of the menu's popups by its type.
/// </summary>
public class PopupManager : SingletonBase<PopupManager>
{
	public void ShowPopup(bool flag, Utils.Popups popupType)
	{
		MenuHandler menuHandler = FindObjectOfType<MenuHandler>();
		Popup popup = menuHandler.GetPopup(popupType);
		if (flag)
		{
			menuHandler.ShowPopup(popup);
		}
		else
		{
			popup.Hide();
		}
	}
}
