// Stand-in for the Android part of the Flurry analytics SDK: keeps the log setting.
namespace Analytics
{
	public static class FlurryAndroid
	{
		private static bool _logEnabled = true;

		public static void SetLogEnabled(bool enabled)
		{
			_logEnabled = enabled;
		}

		// Stand-in only.
		public static void ResetState()
		{
			_logEnabled = true;
		}
	}
}
