using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen that tells the player about an online match: waiting for the opponent, the opponent
/// having left, or the connection lost.
/// </summary>
public class MultiplayerInfoScreen : MonoBehaviour
{
	public Text infoText;

	public void ShowSearchingScreen()
	{
		Show("searching_for_opponent");
	}

	public void ShowReadyToReplayScreen()
	{
		Show("waiting_for_opponent");
	}

	public void ShowOpponentLeftScreen(bool midGame)
	{
		Show(midGame ? "opponent_left_mid_game" : "opponent_left");
	}

	public void ShowDisconnectedScreen()
	{
		Show("disconnected");
	}

	private void Show(string key)
	{
		infoText.text = LocalizationManager.Instance.GetString(key);
	}
}
