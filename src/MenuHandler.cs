using UnityEngine;

/// <summary>
/// Sits on the menu canvas above every screen: moves between screens and shows popups.
/// </summary>
public class MenuHandler : MonoBehaviour {

	public void TransitionToNextScreen(Utils.Menus toMenu) {
		throw new System.NotImplementedException("Menus");
	}

	public void TransitionToPreviousScreen() {
		throw new System.NotImplementedException("Menus");
	}

	public void ToTransitionFinished() {
		throw new System.NotImplementedException("Menus");
	}

	public void FromTransitionFinished() {
		throw new System.NotImplementedException("Menus");
	}

	public Popup GetPopup(Utils.Popups popupType) {
		throw new System.NotImplementedException("Menus");
	}

	public void ShowPopup(Popup popup, bool flag = false) {
		throw new System.NotImplementedException("Menus");
	}

	public void PopupDismissed(Popup popup) {
		throw new System.NotImplementedException("Menus");
	}

	public void ToggleCoinCounter(bool flag) {
		throw new System.NotImplementedException("Menus");
	}
}
