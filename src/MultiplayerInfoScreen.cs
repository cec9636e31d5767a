using UnityEngine;

/// <summary>
/// Screen that tells the player about an online match: waiting for the opponent, the opponent
/// having left, or the connection lost.
/// </summary>
public class MultiplayerInfoScreen : MonoBehaviour
{
	public void ShowReadyToReplayScreen()
	{
		throw new System.NotImplementedException("Online matches");
	}

	public void ShowOpponentLeftScreen(bool midGame)
	{
		throw new System.NotImplementedException("Online matches");
	}

	public void ShowDisconnectedScreen()
	{
		throw new System.NotImplementedException("Online matches");
	}
}
