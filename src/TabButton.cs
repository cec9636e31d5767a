/*
 * A tab header button: on init it stores its tab id and its child graphics, and it routes clicks
 * to ChangeTab on the nearest parent TabController.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButton : MonoBehaviour {

	protected int _tabID;
	protected Image _buttonImage;
	protected Graphic[] _buttonElements;
	protected float _graphicDim = 0.6f;

	public virtual void InitTabButton(int tabID){
		_tabID = tabID;
		_buttonImage = GetComponent<Image>();
		_buttonElements = GetComponentsInChildren<Graphic>();
		Button button = GetComponent<Button>();
		button.onClick.AddListener(() =>  {
			OnTabButtonClick(); 
		} );
	}


	public void OnTabButtonClick()
	{
		TabController controller = GetComponentInParent<TabController> ();
		if (controller != null)
			controller.ChangeTab (_tabID);
	}


	/// <summary>
	/// Element 0, the first graphic found, is skipped. Toggling off multiplies the current color,
	/// alpha included, by 0.6, so repeated offs compound (1, 0.6, 0.36), while toggling on resets
	/// the color to white.
	/// </summary>
	public virtual void ToggleTabButton(bool isToggled)
	{
		// Standard tab button behaviour
		if (_buttonElements != null)
		{
			// Skip first element for background purposes
			for( int i = 1; i < _buttonElements.Length; ++i )
				_buttonElements[i].color = isToggled ? Color.white : _buttonElements[i].color * _graphicDim;
		}
	}
}
