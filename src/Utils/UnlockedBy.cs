namespace Utils
{
	public enum UnlockedBy
	{
		// 0 is left for content that has no unlock route.
		Unreleased = 1,
		Achievement,
		IAP,
		SlotMachine
	}
}
