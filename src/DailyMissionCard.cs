using UnityEngine;

/// <summary>
/// Card of the calendar that shows a daily mission and lets the player start it.
/// </summary>
public class DailyMissionCard : MonoBehaviour
{
	public void OpenDailyMissionCard(Serializer.Mission mission)
	{
		throw new System.NotImplementedException("Missions");
	}
}
