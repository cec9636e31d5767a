// Stand-in for the AppsFlyer SDK: keeps the launches tracked and the events sent, in order, and
// logs each; sends nothing, so no conversion data or purchase validation comes back.
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
	public class SentEvent
	{
		public string eventName;
		public Dictionary<string, string> values;

		public override string ToString()
		{
			return eventName + " {" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}

	public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

	private static int _appLaunchCount;

	public static int AppLaunchCount
	{
		get { return _appLaunchCount; }
	}

	public static void setAppsFlyerKey(string key)
	{
	}

	public static void setAppID(string appID)
	{
	}

	public static void setIsDebug(bool isDebug)
	{
	}

	public static void createValidateInAppListener(string callbackObject, string successMethod, string failureMethod)
	{
	}

	public static void loadConversionData(string callbackObject, string successMethod, string failureMethod)
	{
	}

	public static void trackAppLaunch()
	{
		_appLaunchCount++;
		UnityEngine.Debug.Log("AppsFlyer: app launch");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		SentEvent sentEvent = new SentEvent
		{
			eventName = eventName,
			values = eventValues != null ? new Dictionary<string, string>(eventValues) : new Dictionary<string, string>()
		};
		SentEvents.Add(sentEvent);
		UnityEngine.Debug.Log("AppsFlyer: " + sentEvent);
	}

	// Stand-in only: forgets the launches and events.
	public static void ResetState()
	{
		SentEvents.Clear();
		_appLaunchCount = 0;
	}
}
