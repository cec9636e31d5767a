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
        Multiplayer.FollowScene(true);
    }

    private void OnDisable()
    {
        Multiplayer.FollowScene(false);
    }

    protected override void Update()
    {
        base.Update();
        if (Multiplayer.GameStarts(ref _started, WaitForPlayers))
        {
            WaitForPlayers = false;
            StartGame();
        }
    }

    /// <summary>
    /// The host's goal: its score is taken over, as a client does not count goals itself.
    /// </summary>
    public void HostScored(int player, int score)
    {
        GameManager gman = GameManager.Instance;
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
