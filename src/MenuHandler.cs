using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the menu canvas above every screen: moves between screens and shows popups.
/// </summary>
public class MenuHandler : MonoBehaviour {

	// The screen of each Utils.Menus value, in enum order.
	public MenuScreenBase[] screens;
	public MenuScreenBase firstScreen;
	public GameObject coinCounter;

	private MenuScreenBase _currentScreen;
	private MenuScreenBase _leavingScreen;
	private Stack<MenuScreenBase> _previousScreens = new Stack<MenuScreenBase>();
	private bool _inTransition;

	private List<Popup> _shownPopups = new List<Popup>();
	private List<Popup> _queuedPopups = new List<Popup>();

	void Start() {
		// Back from a match, the menus play their own music again.
		AudioManager.Instance.ChangeMusic(AudioManager.Instance.menuMusicFile);
		ChangeScreen(firstScreen);
		GameManager gman = GameManager.Instance;
		if (gman.menuToOpen.HasValue) {
			_previousScreens.Push(_currentScreen);
			ChangeScreen(screens[(int)gman.menuToOpen.Value]);
			gman.menuToOpen = null;
		}
	}

	/// <summary>
	/// Ignored while a screen is still animating in.
	/// </summary>
	public void TransitionToNextScreen(Utils.Menus toMenu) {
		if (_inTransition) {
			return;
		}
		_previousScreens.Push(_currentScreen);
		ChangeScreen(screens[(int)toMenu]);
	}

	public void TransitionToPreviousScreen() {
		if (_inTransition || _previousScreens.Count == 0) {
			return;
		}
		ChangeScreen(_previousScreens.Pop());
	}

	private void ChangeScreen(MenuScreenBase screen) {
		_inTransition = true;
		_leavingScreen = _currentScreen;
		_currentScreen = screen;
		if (_leavingScreen != null) {
			_leavingScreen.Hide();
		}
		_currentScreen.WillEnterMenu();
		_currentScreen.Show();
	}

	/// <summary>
	/// The current screen is in; popups that waited for it are shown.
	/// </summary>
	public void ToTransitionFinished() {
		_inTransition = false;
		ShowNextPopup();
	}

	public void FromTransitionFinished() {
		if (_leavingScreen != null) {
			_leavingScreen.DidExitMenu();
			_leavingScreen = null;
		}
	}

	/// <summary>
	/// Each call gives a new popup of the type, so several can wait in the queue.
	/// </summary>
	public Popup GetPopup(Utils.Popups popupType) {
		GameObject popupObj = Instantiate(Resources.Load<GameObject>("Popups/" + popupType), transform);
		popupObj.SetActive(false);
		return popupObj.GetComponent<Popup>();
	}

	/// <summary>
	/// One popup is shown at a time and the rest wait in order; showImmediately puts the popup
	/// over the one shown.
	/// </summary>
	public void ShowPopup(Popup popup, bool showImmediately = false) {
		if (showImmediately || (_shownPopups.Count == 0 && !_inTransition)) {
			_shownPopups.Add(popup);
			popup.transform.SetAsLastSibling();
			popup.gameObject.SetActive(true);
		} else {
			_queuedPopups.Add(popup);
		}
	}

	public void PopupDismissed(Popup popup) {
		bool wasShown = _shownPopups.Remove(popup);
		_queuedPopups.Remove(popup);
		popup.gameObject.SetActive(false);
		Destroy(popup.gameObject);
		if (wasShown) {
			ShowNextPopup();
		}
	}

	private void ShowNextPopup() {
		if (_queuedPopups.Count > 0 && _shownPopups.Count == 0 && !_inTransition) {
			Popup next = _queuedPopups[0];
			_queuedPopups.RemoveAt(0);
			ShowPopup(next);
		}
	}

	public void ToggleCoinCounter(bool show) {
		coinCounter.SetActive(show);
	}
}
