// Stand-in for the Google Play Games SDK: the player is never signed in. The game only imports the
// namespace.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform _instance = new PlayGamesPlatform();

		public static PlayGamesPlatform Instance
		{
			get { return _instance; }
		}

		public bool IsAuthenticated()
		{
			return false;
		}
	}
}
