namespace Utils
{
	public enum GameMode
	{
		Classic,
		Koth,
		Football,
		Multiplayer,
		Deathmatch,
		// The car selection screen names the classic match Battle.
		Battle = Classic
	}
}
