/*
 * Drives the in-match interface: it shows the panels for the current game mode, feeds on-screen
 * left/right buttons into two virtual input axes, and handles the tutorial, pause, retry and back
 * flows. Awake hides the panels and shows the tutorial, Start picks the mode panel and the control
 * panel, and the tutorial button then starts the game through the scene script. Round and game
 * events from BaseScene show or hide whichever panel is current, and the pause and retry handlers
 * swap that panel and pause the scene. In multiplayer, retry and game start set the local player's
 * ready flag, by RPC on the server and by command on a client.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using LocalizationSystem;

public class GameUI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, which Unity runs before OnEnable on the same object, so the axes registered
	/// there get these names.
	/// </summary>
	public static string P1HorizontalVirtualAxisName;
	public static string P2HorizontalVirtualAxisName;

	public GameObject panel1PControls;
	public GameObject panel2PControls;
	public GameObject panelMultiplayerControlsBlue;
	public GameObject panelMultiplayerControlsRed;
	public GameObject panelTvOS;
	public GameObject panelClassicModeUI;
	public GameObject panelKothModeUI;
	public GameObject panelMissionModeUI;
	public GameObject panelFootballModeUI;
	public GameObject panelDailyChallengeUI;
	public GameObject panelPauseMenu;
	public GameObject panelGameOverMenu;
	public GameObject panelSliders;
	public GameObject tutorialView;
	public GameObject multiplayerInfoScreen;
	public GameObject resumeButton;
	public GameObject coinCounter;

	
	private BaseScene _sceneScript;
	private HudUI _hudUiScript;
	/// <summary>
	/// Control panel chosen in Start for this match; unpause and offline retry restore it.
	/// </summary>
	private GameObject _activeControlPanel;
	/// <summary>
	/// Panel shown on RoundStarted and hidden on RoundEnded; it points at the pause menu while
	/// paused, so a round event while paused acts on that menu instead.
	/// </summary>
	private GameObject _currentPanel;

	private CrossPlatformInputManager.VirtualAxis _p1HorizontalVirtualAxis;
	private CrossPlatformInputManager.VirtualAxis _p2HorizontalVirtualAxis;

	/// <summary>
	/// Held state of each on-screen button, so that releasing one button falls back to the other if
	/// it is still held.
	/// </summary>
	private bool _btnP1LeftDown;
	private bool _btnP1RightDown;
	private bool _btnP2LeftDown;
	private bool _btnP2RightDown;

	/// <summary>
	/// Pause state for the back key; Update instead reads whether the pause panel is active in the
	/// hierarchy.
	/// </summary>
	private bool _pauseMenuVisible;

	private void OnEnable ()
	{
		// The axes are created on each enable and removed in OnDisable, so re-enabling registers
		// fresh ones under the same names.
		_p1HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(P1HorizontalVirtualAxisName);
		CrossPlatformInputManager.RegisterVirtualAxis(_p1HorizontalVirtualAxis);
		_p2HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(P2HorizontalVirtualAxisName);
		CrossPlatformInputManager.RegisterVirtualAxis(_p2HorizontalVirtualAxis);
		BaseScene.GameStateChanged += GameStateChanged;
		InputManager.KeyDown += OnKeyDown;
		// Clears GameManager's adWatched flag each time this UI is enabled.
		GameManager.Instance.adWatched = false;
	}

	private void OnDisable()
	{
		BaseScene.GameStateChanged -= GameStateChanged;
		InputManager.KeyDown -= OnKeyDown;
		_p1HorizontalVirtualAxis.Remove();
		_p2HorizontalVirtualAxis.Remove();
	}

	private void Awake ()
	{
		// Start later turns on the panels that fit the mode, and the control panel appears only
		// when RoundStarted shows _currentPanel.
		HideAllPanels();
		GameManager.Instance.EveryplayManager.TutorialOn = true;
		tutorialView.SetActive(true);

		panelSliders.SetActive(true);
		P1HorizontalVirtualAxisName = "HorizontalP1";
		P2HorizontalVirtualAxisName = "HorizontalP2";
	}
	
	private void Start ()
	{
		// The scene-manager object must exist when Start runs; it supplies MatchLength, the round
		// state and the pause, retry and start calls.
		_sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		_hudUiScript = GetComponentInChildren<HudUI>();

		GameManager gm = GameManager.Instance;
		// For football the help text shows the goal target from MatchLength, e.g. 5 fills the
		// "score_x_goals" label with the parameter "5".
		if (gm.matchSettings.gameMode == Utils.GameMode.Football) {
			LocalizedLabel helpText = tutorialView.transform.Find("HelpText").gameObject.GetComponent<LocalizedLabel>();
			string[] parameterStrings = {_sceneScript.MatchLength.ToString()};
			helpText.SetKey("score_x_goals", parameterStrings);
		}

		switch (gm.matchSettings.gameMode)
		{
			case Utils.GameMode.Classic:
				panelClassicModeUI.SetActive(true);
				break;
			
			case Utils.GameMode.Koth:
				panelKothModeUI.SetActive(true);
				break;

			// Multiplayer skips the tutorial, so the game is not started by the tutorial button
			// here.
			case Utils.GameMode.Multiplayer:
				tutorialView.SetActive(false);
				GameManager.Instance.EveryplayManager.TutorialOn = false;
				if(gm.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
					panelFootballModeUI.SetActive(true);
				} else {
					panelClassicModeUI.SetActive(true);
				}
				break;
			
			case Utils.GameMode.Football:
				panelFootballModeUI.SetActive(true);
				break;
		}
		
		if (gm.currentMission != null && gm.currentMission.active)
			panelMissionModeUI.SetActive(true);

		panelDailyChallengeUI.SetActive(true);

		// set controls
		if(gm.matchSettings.gameMode == Utils.GameMode.Multiplayer) {
			// The host takes the blue controls and a client the red ones.
			if (NetworkServer.active) {
				_activeControlPanel = panelMultiplayerControlsBlue;
				_currentPanel = panelMultiplayerControlsBlue;
			}else {
				_activeControlPanel = panelMultiplayerControlsRed;
				_currentPanel = panelMultiplayerControlsRed;
			}
		} else if(gm.matchSettings.p2AIOn) {
			// Against the AI only one player uses the screen, so one set of controls; otherwise
			// both players get buttons.
			_activeControlPanel = panel1PControls;
			_currentPanel = panel1PControls;
		} else {
			_activeControlPanel = panel2PControls;
			_currentPanel = panel2PControls;
		}
	}

	private void Update()
	{
		// Submit acts as the tutorial button only while the tutorial is showing.
		if (Input.GetButtonDown("Submit") && tutorialView.activeInHierarchy)
		{
			OnTutorialButtonClick();
			Debug.Log("Pressed A");
		}

		// pause/unpause
		if (Input.GetButtonDown("Pause") && !panelGameOverMenu.activeInHierarchy && !tutorialView.activeInHierarchy)
		{
			// Pause is ignored on the game-over screen and during the tutorial; otherwise it
			// toggles by whether the pause menu is showing.
			if (panelPauseMenu.activeInHierarchy)
				OnClickUnpause();
			else
				OnClickPause();
		}
	}

	public void PlayFlyingCoins(int amount = 0, bool playCoins = true)
	{
		// Does nothing when the counter has no CoinCount child.
		if (coinCounter.transform.Find("CoinCount") != null)
		{
			coinCounter.transform.Find("CoinCount").GetComponent<CoinCounterAnimation>().PlayCoins(amount, playCoins);
		}
	}

	private void OnApplicationPause(bool pause)
	{
		// Going to the background pauses only during live play, not on the game-over screen, in
		// the tutorial or after the round is over.
		if (pause && !panelGameOverMenu.activeInHierarchy && !tutorialView.activeInHierarchy && !_sceneScript.roundOver)
			OnClickPause();
	}

	public void OnClickPause()
	{
		// Control buttons are hidden while paused; OnClickUnpause brings back _activeControlPanel.
		_activeControlPanel.SetActive(false);
		panelPauseMenu.SetActive(true);
		_currentPanel = panelPauseMenu;
		_sceneScript.Pause();
		_pauseMenuVisible = true;
		_hudUiScript.ShowPauseText();
		GameManager gm = GameManager.Instance;

		if (gm.currentMission != null && gm.currentMission.active)
		{
			panelMissionModeUI.GetComponent<MissionModeUI>().ShowMissionPopup();
		}

		// The daily challenge popup appears only with no active mission, in a match against the
		// AI, and when a challenge exists.
		if (gm.currentMission == null || !gm.currentMission.active)
		if (gm.matchSettings.p2AIOn && gm.CurrentDailyChallenge != null) {
			panelDailyChallengeUI.GetComponent<DailyChallengeUI>().ShowPopup();
		}
	}

	public void OnClickBack()
	{
		// Analytics are sent only while a network client is active, tagged by classic or football
		// mode.
		if(NetworkClient.active) {
			if(GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Classic) {
				AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Wifi endscreen", "Back"});
				AnalyticsController.FlurryEvent("WIFI_ENDSCREEN", new Dictionary<string, string> { { "event", "back_selected" } });
			} else if(GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
				AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Wifi soccer endscreen", "Back"});
				AnalyticsController.FlurryEvent("WIFI_SOCCER_ENDSCREEN", new Dictionary<string, string> { { "event", "back_selected" } });
			}
		}

		_sceneScript.Back();

		// Sound effects are unmuted only when the saved setting is 1; a missing key reads as 0 and
		// leaves them as they are.
		if(PlayerPrefs.GetInt("SoundFXEnabled")==1)
			AudioManager.Instance.UnMuteFX();
	}

	public void OnClickUnpause()
	{
		panelPauseMenu.SetActive(false);
		_activeControlPanel.SetActive(true);
		_currentPanel = _activeControlPanel;
		_sceneScript.Unpause();
		_pauseMenuVisible = false;
		_hudUiScript.HidePauseText();

		GameManager gm = GameManager.Instance;
		if (gm.currentMission != null && gm.currentMission.active)
		{
			panelMissionModeUI.GetComponent<MissionModeUI>().HideMissionPopup();
		}
		// Hidden in any mode, even when ShowPopup was not called.
		panelDailyChallengeUI.GetComponent<DailyChallengeUI>().HidePopup();
	}

	private void OnAndroidBackButtonClick()
	{
		// The back key does nothing in multiplayer, during the tutorial, or after a round has
		// ended but before the game-over panel shows.
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer)
			return;

		if (tutorialView.activeInHierarchy)
			return;

		if (!panelGameOverMenu.activeInHierarchy && _sceneScript.roundOver)
			return;

		// Once the round is over the back key leaves the match; during play it toggles the pause
		// menu.
		if (_sceneScript.roundOver)
			OnClickBack();
		else if (!_pauseMenuVisible)
			OnClickPause();
		else if (_pauseMenuVisible)
			OnClickUnpause();
	}

	public void OnClickRetry()
	{
		GameManager gm = GameManager.Instance;
		Serializer.Mission currentMission = gm.currentMission;
		// A mission retry logs the mission start and shows its popup; otherwise the start is
		// logged as 1P KOTH, 1P Classic or 2P Classic, and a 1P game in any other mode logs
		// nothing.
		if (currentMission != null && currentMission.active)
		{
			AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Mission", "Started", currentMission.missionName});
			panelMissionModeUI.GetComponent<MissionModeUI>().ShowMissionPopUp(false);
		} else if (gm.matchSettings.p2AIOn) {
			if (gm.matchSettings.gameMode == Utils.GameMode.Koth) {
				AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Game", "Started", "1P KOTH", "From retry"});
			} else if (gm.matchSettings.gameMode == Utils.GameMode.Classic) {
				AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Game", "Started", "1P Classic", "From retry"});
			}
		} else {
			AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Game", "Started", "2P Classic", "From retry"});
		}

		if(gm.currentMission == null || !gm.currentMission.active)
		if (gm.matchSettings.p2AIOn && gm.CurrentDailyChallenge != null) {
			panelDailyChallengeUI.GetComponent<DailyChallengeUI>().ShowPopup();
		}

		// In multiplayer the retry waits for the other player: it marks this player ready on both
		// sides and shows a waiting screen instead of the tutorial.
		if(gm.matchSettings.gameMode == Utils.GameMode.Multiplayer) {

			// set waitForPlayers to true, so the next round start call on the scene wont start right away
			// but wait until the server signals that all players are ready
			if(gm.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
				((MultiplayerFootballScene)_sceneScript).WaitForPlayers = true;
			} else {
				((MultiplayerScene)_sceneScript).WaitForPlayers = true;
			}
			
			// tell the server that this player is ready to be resetted
			gm.multiplayerSettings.player.readyToPlay = true;
			// The host sends the flag to clients by RPC; a client sends it to the server by
			// command.
			if(NetworkServer.active) gm.multiplayerSettings.player.CallRpcSetReadyToPlay(true);
			else gm.multiplayerSettings.player.CallCmdSetReadyToPlay(true);

			// show the waiting screen
			multiplayerInfoScreen.SetActive(true);
			multiplayerInfoScreen.GetComponent<MultiplayerInfoScreen>().ShowReadyToReplayScreen();

			// hide the gameover panel
			panelGameOverMenu.SetActive(false);
			coinCounter.SetActive(false);

		} else {
			// Offline retry returns to the tutorial view, whose button later calls StartGame.
			panelPauseMenu.SetActive(false);
			_pauseMenuVisible = false;
			_hudUiScript.HidePauseText();
			tutorialView.SetActive(true);
			GameManager.Instance.EveryplayManager.TutorialOn = true;
			_activeControlPanel.SetActive(true);
			_currentPanel = _activeControlPanel;
		}
		// The scene is reset and left paused; offline it resumes through the tutorial button's
		// StartGame call.
		_sceneScript.Retry();
		_sceneScript.Pause();
	}

	public void OnClickSetup()
	{
		AnalyticsController.GameAnalyticsDesignEvent(new string[]{"Endscreen", "Match settings clicked"});
		OnClickBack();
	}

	/// <summary>
	/// Pressing a direction sets the axis at once to -1 for left or 1 for right.
	/// </summary>
	public void OnBtnDownP1Left()
	{
		_btnP1LeftDown = true;
		_p1HorizontalVirtualAxis.Update(-1f);
	}

	public void OnBtnUpP1Left()
	{
		_btnP1LeftDown = false;
		// Releasing left while right is still held keeps the axis at 1, e.g. hold left (-1), press
		// right (1), release left: 1; with neither held it returns to 0.
		if (_btnP1RightDown)
			_p1HorizontalVirtualAxis.Update(1f);
		else
			_p1HorizontalVirtualAxis.Update(0f);
	}

	public void OnBtnDownP1Right()
	{
		_btnP1RightDown = true;
		_p1HorizontalVirtualAxis.Update(1f);
	}

	public void OnBtnUpP1Right()
	{
		_btnP1RightDown = false;
		// Same fallback as the left release: the axis goes to -1 if left is still held, else 0.
		if (_btnP1LeftDown)
			_p1HorizontalVirtualAxis.Update(-1f);
		else
			_p1HorizontalVirtualAxis.Update(0f);
	}

	/// <summary>
	/// The second player's buttons follow the same rules on the P2 axis.
	/// </summary>
	public void OnBtnDownP2Left()
	{
		_btnP2LeftDown = true;
		_p2HorizontalVirtualAxis.Update(-1f);
	}

	public void OnBtnUpP2Left()
	{
		_btnP2LeftDown = false;
		if (_btnP2RightDown)
			_p2HorizontalVirtualAxis.Update(1f);
		else
			_p2HorizontalVirtualAxis.Update(0f);
	}

	public void OnBtnDownP2Right()
	{
		_btnP2RightDown = true;
		_p2HorizontalVirtualAxis.Update(1f);
	}

	public void OnBtnUpP2Right()
	{
		_btnP2RightDown = false;
		if (_btnP2LeftDown)
			_p2HorizontalVirtualAxis.Update(-1f);
		else
			_p2HorizontalVirtualAxis.Update(0f);
	}

	public void OnTutorialButtonClick()
	{
		GameManager.Instance.EveryplayManager.TutorialOn = false;
		tutorialView.SetActive(false);
		// Hides the tutorial and starts play in the scene, then closes the mission and daily
		// challenge popups shown at pause or retry.
		_sceneScript.StartGame();
		GameManager gm = GameManager.Instance;
		if (gm.currentMission != null && gm.currentMission.active)
		{
			panelMissionModeUI.GetComponent<MissionModeUI>().HideMissionPopup();
		}
		panelDailyChallengeUI.GetComponent<DailyChallengeUI>().HidePopup();
	}

	private void ResetControls()
	{
		// Zeroes both axes and clears every held flag, so a button held when a round ends does not
		// keep pushing into the next round.
		_p1HorizontalVirtualAxis.Update(0);
		_p2HorizontalVirtualAxis.Update(0);
		_btnP1LeftDown = false;
		_btnP1RightDown = false;
		_btnP2LeftDown = false;
		_btnP2RightDown = false;
	}
	
	private void GameStateChanged(GameStateEvent gameStateEvent)
	{
		switch (gameStateEvent) {
			case GameStateEvent.RoundStarted:
				_currentPanel.SetActive(true);
				break;
			
			case GameStateEvent.RoundEnded:
				_currentPanel.SetActive(false);
				ResetControls();
				break;
			
			// GameStarted clears the end-of-game panels and resets this player's ready flag, so
			// the next retry starts a new ready handshake.
			case GameStateEvent.GameStarted:
				panelGameOverMenu.SetActive(false);
				coinCounter.SetActive(false);
				multiplayerInfoScreen.SetActive(false);
				
				GameManager gm = GameManager.Instance;
				// Skipped when no multiplayer player object is set.
				if(gm.matchSettings.gameMode == Utils.GameMode.Multiplayer && gm.multiplayerSettings.player != null) {
					if(NetworkServer.active) {
						gm.multiplayerSettings.player.readyToPlay = false;
						gm.multiplayerSettings.player.CallRpcSetReadyToPlay(false);
					} else {
						gm.multiplayerSettings.player.readyToPlay = false;
						gm.multiplayerSettings.player.CallCmdSetReadyToPlay(false);
					}
				}

				break;
			
			case GameStateEvent.GameEnded:
				panelGameOverMenu.SetActive(true);
				coinCounter.SetActive(true);
				_currentPanel.SetActive(false);
				// Football hides the Setup button, the pause menu and both local control panels,
				// slows the end-screen buttons' animation to 0.3 speed and releases any held
				// controls.
				if(GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Football) {
					Transform setupTransform = panelGameOverMenu.transform.FindChild("Buttons").FindChild("Setup");
					setupTransform.gameObject.SetActive(false);

					panelPauseMenu.SetActive(false);
					panel1PControls.SetActive(false);
					panel2PControls.SetActive(false);

					panelGameOverMenu.transform.FindChild("Buttons").GetComponent<Animator>().speed = 0.3f;
					ResetControls();
				}

				break;
		}
	}

	private void OnKeyDown(InputManager.Keys key)
	{
		// Only the Back key is handled; other keys are ignored.
		switch (key) {
			case InputManager.Keys.Back:
				OnAndroidBackButtonClick();
				break;
		}
	}

	private void HideAllPanels()
	{
		// The tutorial, mission, daily challenge, multiplayer info and multiplayer control panels
		// are left as they are in the scene.
		panel1PControls.SetActive(false);
		panel2PControls.SetActive(false);
		panelPauseMenu.SetActive(false);
		panelGameOverMenu.SetActive(false);
		panelClassicModeUI.SetActive(false);
		panelKothModeUI.SetActive(false);
		panelSliders.SetActive(false);
		panelFootballModeUI.SetActive(false);
		coinCounter.SetActive(false);
	}
}
