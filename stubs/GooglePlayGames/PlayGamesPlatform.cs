// Stand-in for the Google Play Games SDK: the player is never signed in. The game only imports the
// namespace.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
	}
}
