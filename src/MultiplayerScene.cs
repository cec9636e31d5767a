/// <summary>
/// An online classic match.
/// </summary>
public class MultiplayerScene : BaseScene
{
    /// <summary>
    /// While true, the next game waits until every player is ready.
    /// </summary>
    public bool WaitForPlayers { get; set; }
}
