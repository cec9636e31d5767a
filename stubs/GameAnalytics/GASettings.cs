// Stand-in for the GameAnalytics SDK's settings: the build string of each platform.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public class GASettings
	{
		// One platform, with no build set.
		public List<string> Build = new List<string> { string.Empty };
	}
}
