/// <summary>
/// Why the last online match ended, read by the two-player menu when it opens.
/// </summary>
public class DisconnectionInfo
{
	public bool disconnectedMyself;
	public MultiplayerErrors error = MultiplayerErrors.None;
}
