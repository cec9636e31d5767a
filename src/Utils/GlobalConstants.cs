namespace Utils
{
	public static class GlobalConstants
	{
		public const int LevelHeightInPixels = 800;

		public const float DefaultMinWaterLevel = 0f;

		public const float DefaultMaxWaterLevel = 300f;

		// The physics step that the explosion forces are tuned for.
		public const float FixedDeltaTime = 0.02f;

		public const int FBLikeRewardAmount = 100;

		public const int PRIZE_MACHINE_COST = 100;
	}
}
