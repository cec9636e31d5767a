/*
 * Shows the toggled state by colour: a selected button keeps the Image colour captured in
 * InitRadioButton, and an unselected one multiplies it by dim.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SimpleIconRadioButton : RadioButton
{
	[Range(0f,1f)]
    public float dim = 0.6f;

    private Image _image;
    private Color _originalColor;

	public override void InitRadioButton (int ID)
	{
		base.InitRadioButton (ID);
        _image = GetComponent<UnityEngine.UI.Image>(); 
		_originalColor = _image.color;
	}

	public override void OnRadioButtonValueChanged ()
	{
		if ( _isToggled ) {
			_image.color = _originalColor;
		} else {
			// Alpha is scaled too; white at dim 0.6 becomes (0.6, 0.6, 0.6, 0.6).
			_image.color = _originalColor * dim; 
		}
	}
}
