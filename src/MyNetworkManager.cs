using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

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
		GameObject player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
		NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		ClientPlayers.Add(player.GetComponent<Multiplayer>());
	}

	public override void OnStopHost()
	{
		ClientPlayers.Clear();
	}

	public override void OnStopClient()
	{
		ClientPlayers.Clear();
	}
}
