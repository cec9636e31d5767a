using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;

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

	void Awake()
	{
		// The player object lives from the search until the match is left.
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		if (isLocalPlayer)
		{
			GameManager.Instance.multiplayerSettings.player = this;
		}
	}

	/// <summary>
	/// The local steering goes to the other side. The host drives player 1, a client player 2.
	/// </summary>
	void Update()
	{
		if (!isLocalPlayer)
		{
			return;
		}
		if (isServer)
		{
			input = CrossPlatformInputManager.GetAxis(GameUI.P1HorizontalVirtualAxisName);
		}
		else
		{
			CallCmdSetInput(CrossPlatformInputManager.GetAxis(GameUI.P2HorizontalVirtualAxisName));
		}
	}

	[Command]
	public void CallCmdSetInput(float value)
	{
		input = value;
	}

	/// <summary>
	/// The player's side has its level loaded, so the server's level items reach it.
	/// </summary>
	[Command]
	public void CallCmdSetReadyForLevelItems()
	{
		readyForLevelItems = true;
	}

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
	/// The host decides the points; a client's scene takes each one as the host's scene did.
	/// </summary>
	[ClientRpc]
	public void CallRpcPlayerScored(int player, int score)
	{
		if (isServer)
		{
			return;
		}
		MultiplayerScene scene = FindObjectOfType<MultiplayerScene>();
		if (scene != null)
		{
			scene.HostScored(player);
		}
		else
		{
			FindObjectOfType<MultiplayerFootballScene>().HostScored(player, score);
		}
	}

	/// <summary>
	/// An online scene follows the match while it is enabled: the host sends each point to the
	/// other side, and the other side's car steers from that player's networked input.
	/// </summary>
	public static void FollowScene(bool follow)
	{
		if (follow)
		{
			BaseScene.PlayerScored += SendPoint;
			BaseScene.CarAdded += SteerRemoteCar;
		}
		else
		{
			BaseScene.PlayerScored -= SendPoint;
			BaseScene.CarAdded -= SteerRemoteCar;
		}
	}

	private static void SendPoint(int player, int score, bool playerWon)
	{
		if (NetworkServer.active)
		{
			GameManager.Instance.multiplayerSettings.player.CallRpcPlayerScored(player, score);
		}
	}

	/// <summary>
	/// There is no tutorial online: an online scene's first game starts once the screens are up,
	/// and the game after a retry once every player is ready. True when the next game starts now.
	/// </summary>
	public static bool GameStarts(ref bool started, bool waitForPlayers)
	{
		if (started && !(waitForPlayers && AllReadyToPlay()))
		{
			return false;
		}
		if (!started)
		{
			GameManager.Instance.multiplayerSettings.player.CallCmdSetReadyForLevelItems();
		}
		started = true;
		return true;
	}

	private static void SteerRemoteCar(CarBehavior car)
	{
		int localPlayer = NetworkServer.active ? 1 : 2;
		if (car.GetPlayer() == localPlayer)
		{
			return;
		}
		foreach (Multiplayer player in FindObjectsOfType<Multiplayer>())
		{
			if (!player.isLocalPlayer)
			{
				car.SetController(new MultiplayerController(player));
			}
		}
	}

	private static bool AllReadyToPlay()
	{
		return FindObjectsOfType<Multiplayer>().All(x => x.readyToPlay);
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
