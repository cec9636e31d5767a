using UnityEngine;

/// <summary>
/// Keeps exactly one of its child radio buttons toggled. The children get their ids in child
/// order.
/// </summary>
public class RadioButtonController : MonoBehaviour
{
	public int defaultButton;

	private RadioButton[] _radioButtons;

	void Start()
	{
		_radioButtons = GetComponentsInChildren<RadioButton>(true);
		for (int i = 0; i < _radioButtons.Length; i++)
		{
			_radioButtons[i].InitRadioButton(i);
		}
		ToggleRadioButton(defaultButton);
	}

	public void ToggleRadioButton(int id)
	{
		for (int i = 0; i < _radioButtons.Length; i++)
		{
			_radioButtons[i].IsToggled = i == id;
		}
	}
}
