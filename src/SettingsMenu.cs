/*
 * Builds the settings screen as a list of toggle buttons whose on/off state is stored in
 * PlayerPrefs as 1 or -1. Awake reads each key and creates one button per option in a fixed order,
 * so a button's index is both its position in _settingsButtons and its case in OnButtonClick.
 * Clicking flips the stored value, swaps the button sprites, and applies audio or Everyplay
 * changes. A separate info button shows or hides the version and id texts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SettingsMenu : MenuScreenBase
{
	public RectTransform scrollViewContent;
	public GameObject settingItemPrefab;
	public GameObject versionText;
	public GameObject playfabIDText;

	[SerializeField]
	private Sprite _enabledUP;
	[SerializeField]
	private Sprite _enabledDown;

	[SerializeField]
	private Sprite _restoreUp;
	[SerializeField]
	private Sprite _restoreDown;

	[SerializeField]
	private Sprite _disabledUp;
	[SerializeField]
	private Sprite _disabledDown;

	private List<GameObject> _settingsButtons = new List<GameObject>();

	private bool _showingInfoTexts = false;

	/// <summary>
	/// One row of the settings list: the PlayerPrefs key, the localization key for its label, and
	/// the value read at startup.
	/// </summary>
	struct SettingsOption {

		public string PLAYER_PREFS_KEY;
		public string LOCALIZED_KEY;
		public int SETTING_VALUE;

		public SettingsOption(string key, string localizedKey, int defaultValue) {
			PLAYER_PREFS_KEY = key;
			LOCALIZED_KEY = localizedKey;
			SETTING_VALUE = defaultValue;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		var opts = new List<SettingsOption>(4);
		opts.Add (new SettingsOption ("MusicEnabled", "music", PlayerPrefs.GetInt ("MusicEnabled")));
		opts.Add (new SettingsOption ("SoundFXEnabled", "sounds", PlayerPrefs.GetInt ("SoundFXEnabled")));
		opts.Add (new SettingsOption ("RandomObjectsEnabled", "random_objects", PlayerPrefs.GetInt ("RandomObjectsEnabled")));
		// When Everyplay is unsupported its value is set to -1, so the row shows disabled sprites,
		// and clicking it opens a popup instead of toggling.
		if (_gman.EveryplayManager.IsSupported) {
			opts.Add (new SettingsOption ("EveryplayEnabled", "everyplay_enabled", PlayerPrefs.GetInt ("EveryplayEnabled")));
		} else {
			opts.Add (new SettingsOption ("EveryplayEnabled", "everyplay_enabled", -1));
		}
		
		for (int i = 0; i < opts.Count; ++i) {
			// Only a stored 1 counts as enabled; any other value, including an unset key read as
			// 0, gets the disabled sprites.
			if (opts[i].SETTING_VALUE == 1) {
				MakeButton (i, opts[i].LOCALIZED_KEY, _enabledUP, _enabledDown);
			} else {
				MakeButton (i, opts[i].LOCALIZED_KEY, _disabledUp, _disabledDown);
			}
		} 
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Menu", "Enter", "Settings"});

		versionText.GetComponent<Text>().text = "v." + CurrentBundleVersion.version;
		playfabIDText.GetComponent<Text>().text = "id: " + GameManager.Instance.PlayerData.playfabID;
	}

	public override void DidEnterMenu ()
	{
		base.DidEnterMenu ();

		AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Menu", "Enter", "Settings"});
		AnalyticsController.FlurryEvent("ENTERED_SETTINGS_SCREEN");
	}

	private void MakeButton(int buttonID, string description, Sprite normalSprite, Sprite pressedSprite)
	{
		GameObject buttonObj = Instantiate(settingItemPrefab);
		_settingsButtons.Add(buttonObj);
		
		SetButtonSprites (buttonObj, normalSprite, pressedSprite);

		Button button = buttonObj.transform.FindChild("Button").GetComponent<Button>();
		// buttonID is captured by the lambda, so each button reports its own index.
		button.onClick.AddListener(() => OnButtonClick(buttonID));
		
		Text description_text = buttonObj.transform.FindChild("Text").GetComponent<Text>();
		description_text.text = LocalizationManager.Instance.GetString(description);
		
		// worldPositionStays false keeps the prefab's local layout under the scroll content.
		buttonObj.GetComponent<RectTransform>().SetParent(scrollViewContent, false);
	}

	private void SetButtonSprites(GameObject btnObj, Sprite normalSprite, Sprite pressedSprite) {
		Button btn = btnObj.transform.FindChild ("Button").GetComponent<Button> ();
		// SpriteState is a struct, so the copy is modified and assigned back for the change to
		// take effect.
		SpriteState s = btn.spriteState;
		s.pressedSprite = pressedSprite;
		btn.spriteState = s;
		btn.transform.FindChild ("Image").GetComponent<Image> ().sprite = normalSprite;
	}

	public void OnButtonClick(int buttonID) {
		Debug.Log("Clicked " + buttonID);
		switch (buttonID) {
		case 0:{
			ToggleSetting("MusicEnabled", buttonID);
			// Reads the value just written by ToggleSetting, so the audio state follows the new
			// setting.
			int enabled = PlayerPrefs.GetInt("MusicEnabled");
			if(enabled == 1){
				AudioManager.Instance.UnMuteMusic();
			} else {
				AudioManager.Instance.MuteMusic();
			}
			break;
		}
		case 1:{
			ToggleSetting("SoundFXEnabled", buttonID);
			int enabled = PlayerPrefs.GetInt("SoundFXEnabled");
			if(enabled == 1){
				AudioManager.Instance.UnMuteFX();
			} else {
				AudioManager.Instance.MuteFX();
			}
			break;
		}
		case 2: {
			ToggleSetting("RandomObjectsEnabled", buttonID);
			break;
		}
		case 3: {
			if (_gman.EveryplayManager.IsSupported) {
				ToggleSetting("EveryplayEnabled", buttonID);
				_gman.EveryplayManager.IsEnabled = PlayerPrefs.GetInt("EveryplayEnabled") == 1;
			} else {
                Popup replayPopUp = MenuHandlerScript.GetPopup (Utils.Popups.ReplaysNotAvailable);
                Popup.BtnDelegate okDelegate = () => {
                    replayPopUp.Hide ();
                };

                replayPopUp.Init (LocalizationManager.Instance.GetString ("sorry"), LocalizationManager.Instance.GetString ("replays_are_not_supported"), string.Empty, string.Empty, string.Empty, null, Vector2.zero, okDelegate, null);
                MenuHandlerScript.ShowPopup (replayPopUp, false);
			}
			break;
		}
		case 4: {
			// Restoring purchases needs no stored toggle; it calls RestoreTransactions.
			_gman.IAPManager.RestoreTransactions();
			break;
		}
		default:
			break;
		}
	}

	private void SetDefaultToggleValue(string key, int defaultValue) {
		PlayerPrefs.SetInt (key, defaultValue);
	}

	/// <summary>
	/// Flips the sign, so 1 becomes -1 and -1 becomes 1; a stored 0 stays 0 and keeps the disabled
	/// sprites. buttonID must be a valid index into _settingsButtons.
	/// </summary>
	private void ToggleSetting(string key, int buttonID) {
		int newValue = PlayerPrefs.GetInt (key);
		newValue *= -1;
		PlayerPrefs.SetInt(key, newValue);
		if (newValue == 1) {
			SetButtonSprites (_settingsButtons [buttonID], _enabledUP, _enabledDown);
		} else {
			SetButtonSprites (_settingsButtons [buttonID], _disabledUp, _disabledDown);
		}
	}

	public void OnClickInfoButton() {
		if (_showingInfoTexts) {
			versionText.SetActive (false);
			playfabIDText.SetActive (false);
			_showingInfoTexts = false;
		} else {
			versionText.SetActive (true);
			playfabIDText.SetActive (true);
			_showingInfoTexts = true;
		}
	}
}
