// Stand-in for the GameAnalytics SDK's error severity levels.
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Warning = 3,
		Error
	}
}
