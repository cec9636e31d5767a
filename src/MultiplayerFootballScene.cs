using UnityEngine.Networking;

/// <summary>
/// An online football match.
/// </summary>
public class MultiplayerFootballScene : FootballScene
{
    private bool _started;

    /// <summary>
    /// While true, the next game waits until every player is ready.
    /// </summary>
    public bool WaitForPlayers { get; set; }

    private void OnEnable()
    {
        PlayerScored += SendPoint;
        CarAdded += Multiplayer.SteerRemoteCar;
    }

    private void OnDisable()
    {
        PlayerScored -= SendPoint;
        CarAdded -= Multiplayer.SteerRemoteCar;
    }

    /// <summary>
    /// There is no tutorial online: the first game starts once the screens are up, and the game
    /// after a retry once every player is ready.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (!_started || (WaitForPlayers && Multiplayer.AllReadyToPlay()))
        {
            if (!_started)
            {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.CallCmdSetReadyForLevelItems();
            }
            _started = true;
            WaitForPlayers = false;
            StartGame();
        }
    }

    private void SendPoint(int player, int score, bool playerWon)
    {
        if (NetworkServer.active)
        {
            SingletonBase<GameManager>.Instance.multiplayerSettings.player.CallRpcPlayerScored(player, score);
        }
    }

    /// <summary>
    /// The host's goal: its score is taken over, as a client does not count goals itself.
    /// </summary>
    public void HostScored(int player, int score)
    {
        GameManager gman = SingletonBase<GameManager>.Instance;
        if (player == 1)
        {
            gman.footballScore1 = score;
        }
        else
        {
            gman.footballScore2 = score;
        }
        GoalScored(player);
    }
}
