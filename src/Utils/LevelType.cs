namespace Utils
{
	public enum LevelType
	{
	}
}
