using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's network manager: it keeps the players of the match and why the last match ended.
/// </summary>
public class MyNetworkManager : NetworkManager
{
	public static List<Multiplayer> ClientPlayers = new List<Multiplayer>();
	public static DisconnectionInfo disconnectionInfo = new DisconnectionInfo();

	/// <summary>
	/// Set while the connection lags.
	/// </summary>
	public bool NetworkProblemsDetected { get; set; }

	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	{
		GameObject player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
		NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		ClientPlayers.Add(player.GetComponent<Multiplayer>());
		// The match starts when the second player has joined the host.
		if (ClientPlayers.Count == 2)
		{
			StartMatch();
		}
	}

	public override void OnClientConnect(NetworkConnection conn)
	{
		base.OnClientConnect(conn);
		// A client joins a host whose player is there already.
		if (!NetworkServer.active)
		{
			StartMatch();
		}
	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{
		LeaveMatch();
		StopHost();
	}

	public override void OnClientDisconnect(NetworkConnection conn)
	{
		LeaveMatch();
		StopClient();
	}

	public override void OnStopHost()
	{
		ClientPlayers.Clear();
		DestroyPlayers();
	}

	public override void OnStopClient()
	{
		ClientPlayers.Clear();
		DestroyPlayers();
	}

	private void StartMatch()
	{
		GameManager gman = GameManager.Instance;
		gman.matchSettings.gameMode = Utils.GameMode.Multiplayer;
		gman.matchSettings.p1AIOn = false;
		gman.matchSettings.p2AIOn = false;
		gman.activeScene = Utils.Scenes.Main;
		SceneManager.LoadScene("Game");
	}

	/// <summary>
	/// The other side is gone: unless it said it left, the connection was lost. A running match
	/// goes back to the menu, which tells why.
	/// </summary>
	private void LeaveMatch()
	{
		if (disconnectionInfo.error == MultiplayerErrors.None)
		{
			disconnectionInfo.error = MultiplayerErrors.NetworkProblem;
		}
		BaseScene scene = FindObjectOfType<BaseScene>();
		if (scene != null)
		{
			scene.Back();
		}
	}

	private void DestroyPlayers()
	{
		foreach (Multiplayer player in FindObjectsOfType<Multiplayer>())
		{
			Destroy(player.gameObject);
		}
	}
}
