using UnityEngine;

/// <summary>
/// Mission panel of the game screen: a popup with the current mission, shown while paused.
/// </summary>
public class MissionModeUI : MonoBehaviour
{
	public GameObject missionPopup;

	public void ShowMissionPopup()
	{
		missionPopup.SetActive(true);
	}

	public void ShowMissionPopUp(bool flag)
	{
		throw new System.NotImplementedException("Missions");
	}

	public void HideMissionPopup()
	{
		missionPopup.SetActive(false);
	}
}
