public class MultiplayerSettings
{
    public GameManager.MultiplayerMode multiplayerMode;
    /// <summary>
    /// The local player's networked object.
    /// </summary>
    public Multiplayer player;
}
