using UnityEngine.SceneManagement;

/// <summary>
/// The mission screen: the carousel of the current pool's missions and the button that plays the
/// chosen one.
/// </summary>
public class MissionMenu : MenuScreenBase
{
	/// <summary>
	/// Plays the current mission against the computer, its progress from zero.
	/// </summary>
	public void OnClickPlay()
	{
		Serializer.Mission mission = _gman.currentMission;
		mission.Reset();
		mission.active = true;
		_gman.matchSettings.gameMode = mission.gameMode;
		_gman.matchSettings.p1AIOn = false;
		_gman.matchSettings.p2AIOn = true;
		_gman.matchSettings.demoMode = false;
		AudioManager.Instance.ChangeMusic(AudioManager.Instance.basicMusicFile);
		AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Mission", "Started", mission.missionName });

		SceneManager.LoadScene("Game");
		_gman.activeScene = Utils.Scenes.Main;
	}
}
