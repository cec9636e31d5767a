// Stand-in for the Android part of the Flurry analytics SDK: the log setting changes nothing here.
namespace Analytics
{
	public static class FlurryAndroid
	{
		public static void SetLogEnabled(bool enabled)
		{
		}
	}
}
