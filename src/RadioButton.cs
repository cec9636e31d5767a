/*
 * The base radio button. InitRadioButton stores the id and wires the Button's click to ask the
 * nearest parent RadioButtonController to toggle it. Setting IsToggled calls the
 * OnRadioButtonValueChanged hook.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(Button))]
public class RadioButton : MonoBehaviour 
{
	protected bool _isToggled = false;
	public bool IsToggled {
		get { return _isToggled; }
		set {
			_isToggled = value;
			OnRadioButtonValueChanged();
		}
	}

	protected int _id;

	/// <summary>
	/// Each call adds another click listener.
	/// </summary>
	public virtual void InitRadioButton(int ID){
		_id = ID;
		Button button = GetComponent<Button>();
		button.onClick.AddListener(delegate {
			OnRadioButtonClick();
		});
	}

	public virtual void OnRadioButtonClick(){
		RadioButtonController controller = GetComponentInParent<RadioButtonController>();
		if (controller != null) {
			controller.ToggleRadioButton(_id);
		}
	}

	public virtual void OnRadioButtonValueChanged(){
	}
}
