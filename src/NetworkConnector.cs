using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Finds an online match and reports its progress on the multiplayer info screen.
/// </summary>
public class NetworkConnector : MonoBehaviour
{
	/// <summary>
	/// Seconds that a game hosted on the local network has to answer before this player hosts one.
	/// </summary>
	public float joinTimeout = 2f;

	public void FindGame(GameObject screen)
	{
		screen.GetComponent<MultiplayerInfoScreen>().ShowSearchingScreen();
		StartCoroutine(JoinOrHost());
	}

	/// <summary>
	/// Joins the game being hosted, or hosts one and waits for the other player to join.
	/// </summary>
	private IEnumerator JoinOrHost()
	{
		NetworkManager manager = NetworkManager.singleton;
		manager.StartClient();
		yield return new WaitForSecondsRealtime(joinTimeout);
		if (!manager.IsClientConnected())
		{
			manager.StopClient();
			manager.StartHost();
		}
	}
}
