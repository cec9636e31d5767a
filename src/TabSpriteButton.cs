using UnityEngine;

public class TabSpriteButton : TabButton {

	public Sprite activeSprite;
	public Sprite inactiveSprite;

	/// <summary>
	/// Swaps the sprite on top of the base dimming. InitTabButton must run first to set
	/// _buttonImage.
	/// </summary>
	public override void ToggleTabButton(bool isToggled)
	{
		// Standard tab button behaviour
		base.ToggleTabButton (isToggled);

		// Sprite button behaviour
		_buttonImage.sprite = isToggled ? activeSprite : inactiveSprite;
	}
}
