/// <summary>
/// An online football match.
/// </summary>
public class MultiplayerFootballScene : FootballScene
{
    /// <summary>
    /// While true, the next game waits until every player is ready.
    /// </summary>
    public bool WaitForPlayers { get; set; }
}
