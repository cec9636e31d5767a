/// <summary>
/// An online classic match.
/// </summary>
public class MultiplayerScene : BaseScene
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
    /// The helmets that were hit on the host are hit here too: the loser's, or both for a tie.
    /// </summary>
    public void HostScored(int player)
    {
        if (player != 1)
        {
            HelmetHit(1, false, null);
        }
        if (player != 2)
        {
            HelmetHit(2, false, null);
        }
    }
}
