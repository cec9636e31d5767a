using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The networked player object of an online match, one for each connected player. It carries the
/// player's steering and ready flags, and the calls that one side of the match sends the other.
/// </summary>
public class Multiplayer : NetworkBehaviour
{
	[SyncVar]
	public float input;

	[SyncVar]
	public bool readyToPlay;

	public bool readyForLevelItems;

	[ClientRpc]
	public void CallRpcSetReadyToPlay(bool ready)
	{
		readyToPlay = ready;
	}

	[Command]
	public void CallCmdSetReadyToPlay(bool ready)
	{
		readyToPlay = ready;
	}

	[ClientRpc]
	public void CallRpcOpponentLeft(bool midGame)
	{
		OpponentLeft(midGame);
	}

	[Command]
	public void CallCmdOpponentLeft(bool midGame)
	{
		OpponentLeft(midGame);
	}

	/// <summary>
	/// The server has triggered a mine; the client's copy of it is triggered too, unless it
	/// already is.
	/// </summary>
	[ClientRpc]
	public void CallRpcTriggerMine(NetworkInstanceId mineId)
	{
		GameObject mineObject = ClientScene.FindLocalObject(mineId);
		if (mineObject == null)
		{
			return;
		}
		Mine mine = mineObject.GetComponent<Mine>();
		if (mine != null && !mine.IsTriggered)
		{
			mine.Trigger();
		}
	}

	/// <summary>
	/// The player who left has set disconnectedMyself, so only the one left behind records the
	/// reason for the two-player menu.
	/// </summary>
	private void OpponentLeft(bool midGame)
	{
		if (MyNetworkManager.disconnectionInfo.disconnectedMyself)
		{
			return;
		}
		MyNetworkManager.disconnectionInfo.error = midGame ? MultiplayerErrors.OpponentLeftMidGame : MultiplayerErrors.OpponentLeft;
	}
}
