/*
 * Swaps the button's UI Image sprite between the two assigned icons when its toggled state
 * changes, using the Image cached by InitRadioButton.
 */
using UnityEngine;

public class IconRadioButton : RadioButton
{
    public Sprite toggledIcon;
    public Sprite untoggledIcon;

    private UnityEngine.UI.Image _image;

	public override void InitRadioButton (int ID)
	{
		base.InitRadioButton (ID);
        _image = GetComponent<UnityEngine.UI.Image>(); 
	}

	public override void OnRadioButtonValueChanged ()
	{
        if (_isToggled) {
			_image.sprite = toggledIcon;
		} else {
			_image.sprite = untoggledIcon;
		}
	}
}
