using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that plays the button-down and button-up sounds while it is interactable.
/// </summary>
public class SoundButton : Button
{
	public override void OnPointerDown(PointerEventData eventData)
	{
		if (IsInteractable())
		{
			AudioManager.Instance.FXPlayOneShot("ButtonDown", true);
		}
		base.OnPointerDown(eventData);
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		if (IsInteractable())
		{
			AudioManager.Instance.FXPlayOneShot("ButtonUp", true);
		}
		base.OnPointerUp(eventData);
	}
}
