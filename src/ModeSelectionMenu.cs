/*
 * Single-player mode selection: each click handler writes the chosen mode and match settings into
 * the shared game manager before moving on. Classic and king-of-the-hill set player 2 to AI and go
 * to car selection. Football builds a fully random match and loads the game scene directly. The
 * mission button marks a guide item as seen and opens the mission menu. Analytics events are sent
 * on entering the screen and when football starts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Serializer;

public class ModeSelectionMenu : MenuScreenBase
{
    const bool DISABLE_MISSION_POOL_MENU = false;

   public GameObject missionButton;
   public GameObject kothButton;
   public GameObject classicButton;
   public GameObject missionText;  
   public GameObject kothText;
   public GameObject classicText;

   protected override void Awake()
   {
       base.Awake();
   }

   public override void DidEnterMenu()
   {
       base.DidEnterMenu();
       AnalyticsController.GameAnalyticsDesignEvent(new[] { "Menu", "Enter", "ModeSelect" });
       AnalyticsController.FlurryEvent("ENTERED_MODE_SELECT_SCREEN");
   }

    public void OnClickClassic()
    {
        _gman.selectedGameMode = Utils.GameMode.Classic;
        _gman.matchSettings.p2AIOn = true;
        TransitionToNextScreen(Utils.Menus.CarSelection);
    }

	public void OnClickFootball()
	{

		InitFootballMode();
	}

	/// <summary>
	/// Prepares a football match with no car-selection step. It resets both scores, clears the
	/// current mission, and randomizes cars, level and helmets.
	/// </summary>
	private void InitFootballMode()
	{
		_gman.selectedGameMode = Utils.GameMode.Football;

		// Change music
		AudioManager.Instance.ChangeMusic(AudioManager.Instance.basicMusicFile);
		
		_gman.footballScore1 = 0;
		_gman.footballScore2 = 0;
		GameManager.Instance.currentMission = null; 
		
		// Pick the cars randomly
		int[] cars = new int [] {127, 118};
		// Each player draws from the two car ids on their own, so both may get the same car.
		_gman.matchSettings.p1Car = cars[Random.Range(0,cars.Length)];
		_gman.matchSettings.p2Car = cars[Random.Range(0,cars.Length)];
		_gman.matchSettings.demoMode = false;
		
		// Pick level for match randomly
		int[] footballLevels = new int [] {86,88};
		int rand = Random.Range(0, footballLevels.Length);
		_gman.matchSettings.level = footballLevels[rand];
		
		// Pick helmets for match (same for the 3 levels)
		// Red player == Player 1
		int redHelmetRand = 940 + Random.Range(0, 26);
		int blueHelmetRand = 940 + Random.Range(0, 26);
		_gman.matchSettings.p1Helmet = redHelmetRand;
		_gman.matchSettings.p2Helmet = blueHelmetRand;
		
		_gman.matchSettings.gameMode = Utils.GameMode.Football;
		_gman.matchSettings.p2AIOn = true;
		
        AnalyticsController.GameAnalyticsDesignEvent(new[] { "Game", "Started", "Football" });
        AnalyticsController.FlurryEvent("1P_FOOTBALL_STARTED", new Dictionary<string, string> { { "from", "menu" } });

		// SceneManager.LoadScene completes on the next frame, so setting activeScene right after
		// still happens before the switch.
		SceneManager.LoadScene("Game");
		GameManager.Instance.activeScene = Utils.Scenes.Main;
	}

	public void OnClickMission () {
        // The guide item is recorded as seen before the mission menu opens.
        GameManager.Instance.PlayerData.seenGuideItems.Add("DinosaurPoolGuide01");
	    TransitionToNextScreen(Utils.Menus.MissionMenu);
	}

	public void OnClickKingOfTheHill(){
		_gman.selectedGameMode = Utils.GameMode.Koth;
		_gman.matchSettings.p2AIOn = true;
		TransitionToNextScreen(Utils.Menus.CarSelection);
	}

    public void OnClickSports()
    {
        // The player's country code is attached to both cross-promotion events, and an external
        // store page is then opened.
        AnalyticsController.GameAnalyticsDesignEvent(new[] { "Crosspromo", "Selected", "SportsButton1p", GameManager.Instance.PlayerData.countryCode });
        AnalyticsController.FlurryEvent("CROSSPROMO_SELECTED", new Dictionary<string, string> { { "campaign", "SportsButton1p" }, { "country", GameManager.Instance.PlayerData.countryCode } });

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.pribevik.driveaheadsports");
    }
}
