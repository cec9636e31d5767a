namespace Utils
{
	public enum LevelType
	{
		// The computer drives differently on the named types; any other arena is Basic.
		Basic,
		Circuit,
		Tower,
		Outside
	}
}
