/*
 * Two-player mode selection: local classic, local football, and online classic or football through
 * a matchmaking connector. On entering, it reads the disconnection info left by the last online
 * game. If the opponent left or the network failed, it shows the matching message on a sibling
 * info screen, then resets that info so the message appears once. Local and online football share
 * one setup routine, and each path then sets its own mode fields. The info screen is found by name
 * under the parent on first use and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ModeSelectionMenu2P : MenuScreenBase
{
	private GameObject _multiplayerInfoScreen;

	/// <summary>
	/// A child named MultiplayerInfoScreen must exist under this object's parent; after the first
	/// successful lookup the cached reference is reused.
	/// </summary>
	private GameObject GetMultiplayerInfoScreen()
	{
		if (_multiplayerInfoScreen == null)
		{
			_multiplayerInfoScreen = transform.parent.FindChild("MultiplayerInfoScreen").gameObject;
		}
		return _multiplayerInfoScreen;
	}

    /// <summary>
    /// This empty override replaces the base Start, so the base's Start logic does not run for this
    /// menu.
    /// </summary>
    protected override void Start()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void DidEnterMenu()
    {
        base.DidEnterMenu();

        AnalyticsController.GameAnalyticsDesignEvent(new[] { "Menu", "Enter", "ModeSelect2P" });

        // Messages appear only when the player did not disconnect themselves; the quit button sets
        // that flag on a deliberate quit. Leaving before the match passes false to
        // ShowOpponentLeftScreen, and leaving mid-game passes true.
        if (!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.OpponentLeft)
        {
            GetMultiplayerInfoScreen().SetActive(true);
            GetMultiplayerInfoScreen().GetComponent<MultiplayerInfoScreen>().ShowOpponentLeftScreen(false);
        }
        else if (!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.OpponentLeftMidGame)
        {
            GetMultiplayerInfoScreen().SetActive(true);
            GetMultiplayerInfoScreen().GetComponent<MultiplayerInfoScreen>().ShowOpponentLeftScreen(true);
        }
        else if (!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.NetworkProblem)
        {
            GetMultiplayerInfoScreen().SetActive(true);
            GetMultiplayerInfoScreen().GetComponent<MultiplayerInfoScreen>().ShowDisconnectedScreen();
        }

        // The info is cleared after the checks, so coming back to this menu later does not show
        // the same message again.
        MyNetworkManager.disconnectionInfo.error = MultiplayerErrors.None;
        MyNetworkManager.disconnectionInfo.disconnectedMyself = false;
    }

    public void OnClickLocal()
    {
        _gman.selectedGameMode = Utils.GameMode.Classic;
        // Local classic clears both helmet choices to 0 and turns AI off, so both players are
        // human.
        _gman.matchSettings.p1Helmet = 0;
        _gman.matchSettings.p2Helmet = 0;
        _gman.matchSettings.p2AIOn = false;
        TransitionToNextScreen(Utils.Menus.CarSelection);

        AnalyticsController.GameAnalyticsDesignEvent(new[] { "2P Mode", "Local" });
        AnalyticsController.FlurryEvent("2P_MODE_SELECT", new Dictionary<string, string> { { "mode", "local" } });
    }

    public void OnClickFootball()
    {
        // The setup writes the selected mode, scores, cars, level and helmets. This handler then
        // sets the match game mode and a human player 2 before loading the scene.
        SetupFootballMode();

        _gman.matchSettings.gameMode = Utils.GameMode.Football;
        _gman.matchSettings.p2AIOn = false;

        AnalyticsController.GameAnalyticsDesignEvent(new[] { "Game", "Started", "Football 2P" });
        AnalyticsController.FlurryEvent("2P_FOOTBALL_STARTED", new Dictionary<string, string> { { "from", "menu" } });

        SceneManager.LoadScene("Game");
        GameManager.Instance.activeScene = Utils.Scenes.Main;

    }

    private void SetupFootballMode()
    {
        _gman.selectedGameMode = Utils.GameMode.Football;

        // Change music
        AudioManager.Instance.ChangeMusic(AudioManager.Instance.basicMusicFile);

        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
        GameManager.Instance.currentMission = null;

        // Pick the cars randomly
        int[] cars = new[] { 118, 127 };
        _gman.matchSettings.p1Car = cars[Random.Range(0, cars.Length)];
        _gman.matchSettings.p2Car = cars[Random.Range(0, cars.Length)];

        // Next excludes its upper bound, so Next(1, 3) returns 1 or 2 with equal odds, picking
        // level 86 or 88. Next(940, 966) gives helmets 940 to 965.
        System.Random rnd = new System.Random();

        // Pick level for match randomly  
        int level = rnd.Next(1, 3); // creates a number between 1 and 2
        if (level == 1)
        {
            _gman.matchSettings.level = 86;
        }
        else
        {
            _gman.matchSettings.level = 88;

        }
        // Pick helmets for match (same for the 3 levels)
        // Red player == Player 1
        int redHelmetRand = rnd.Next(940, 966); // creates a number between 940 and 965
        int blueHelmetRand = rnd.Next(940, 966); // creates a number between 940 and 965
        _gman.matchSettings.p1Helmet = redHelmetRand;
        _gman.matchSettings.p2Helmet = blueHelmetRand;
    }

    public void OnClickWifi()
    {
        // Online classic sets the level to 0 before the search starts.
        _gman.matchSettings.level = 0;
        _gman.selectedGameMode = Utils.GameMode.Multiplayer;
        _gman.multiplayerSettings.multiplayerMode = GameManager.MultiplayerMode.Classic;

        // The info screen is shown first and passed to FindGame; the coin counter is hidden while
        // the search runs.
        GameObject screen = GetMultiplayerInfoScreen();
        screen.SetActive(true);

        //Call function to search for games
        GameManager.Instance.GetComponent<NetworkConnector>().FindGame(screen);
        MenuHandlerScript.ToggleCoinCounter(false);

        AnalyticsController.GameAnalyticsDesignEvent(new[] { "2P Mode", "Wifi" });
        AnalyticsController.FlurryEvent("2P_MODE_SELECT", new Dictionary<string, string> { { "mode", "wifi" } });

        // An interstitial is preloaded through the helper found on the object tagged "Supersonic".
        SuperSonicHelper superSonicHelper = GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>();
        superSonicHelper.LoadInterstitial();
    }

    public void OnClickWifiFootball()
    {
        // When the campaign check is true, the handler returns without touching any settings or
        // starting a search.
        if (_gman.ShouldShowCampaign("da_sports"))
        {
            //Leave this empty, but don't remove this if-statement, it is used for the crosspromoting campaign
            return;
        }
        else
        {
            // The shared football setup gives online football random cars, level and helmets;
            // multiplayerMode Football is what separates it from online classic.
            SetupFootballMode();
            _gman.multiplayerSettings.multiplayerMode = GameManager.MultiplayerMode.Football;
            _gman.selectedGameMode = Utils.GameMode.Multiplayer;

            _gman.selectedGameMode = Utils.GameMode.Multiplayer;

            GameObject screen = GetMultiplayerInfoScreen();
            screen.SetActive(true);

            //Call function to search for games
            GameManager.Instance.GetComponent<NetworkConnector>().FindGame(screen);
            MenuHandlerScript.ToggleCoinCounter(false);

            AnalyticsController.GameAnalyticsDesignEvent(new[] { "Game", "Started", "Football Wifi 2P" });
            AnalyticsController.FlurryEvent("2P_WIFI_FOOTBALL_STARTED", new Dictionary<string, string> { { "from", "menu" } });
        }
    }

    /// <summary>
    /// This matches the single-player cross-promotion handler but reports the campaign as
    /// SportsButton2p.
    /// </summary>
    public void OnClickSports()
    {
        AnalyticsController.GameAnalyticsDesignEvent(new[] { "Crosspromo", "Selected", "SportsButton2p", GameManager.Instance.PlayerData.countryCode });
        AnalyticsController.FlurryEvent("CROSSPROMO_SELECTED", new Dictionary<string, string> { { "campaign", "SportsButton2p" }, { "country", GameManager.Instance.PlayerData.countryCode } });

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.pribevik.driveaheadsports");
    }
}
