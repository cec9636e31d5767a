using UnityEngine;

/// <summary>
/// Card of the calendar that shows a daily mission and lets the player start it.
/// </summary>
public class DailyMissionCard : MonoBehaviour
{
	public MissionItem missionCard;

	/// <summary>
	/// Shows the day's mission on the card and makes it the current mission.
	/// </summary>
	public void OpenDailyMissionCard(Serializer.Mission mission)
	{
		missionCard.mission = mission;
		missionCard.locked = false;
		missionCard.ResetCardInfo();
		GameManager.Instance.currentMission = mission;
		gameObject.SetActive(true);
	}
}
