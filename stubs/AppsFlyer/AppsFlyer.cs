// Stand-in for the AppsFlyer SDK: keeps its settings, the launches tracked and the events sent, in
// order, and logs each; sends nothing, so no conversion data or purchase validation comes back.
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

	private static string _appsFlyerKey;
	private static string _appID;
	private static bool _isDebug;
	private static int _appLaunchCount;
	private static string _validateInAppCallbackObject;
	private static string _conversionDataCallbackObject;

	public static int AppLaunchCount
	{
		get { return _appLaunchCount; }
	}

	public static void setAppsFlyerKey(string key)
	{
		_appsFlyerKey = key;
	}

	public static void setAppID(string appID)
	{
		_appID = appID;
	}

	public static void setIsDebug(bool isDebug)
	{
		_isDebug = isDebug;
	}

	public static void createValidateInAppListener(string callbackObject, string successMethod, string failureMethod)
	{
		_validateInAppCallbackObject = callbackObject;
	}

	public static void loadConversionData(string callbackObject, string successMethod, string failureMethod)
	{
		_conversionDataCallbackObject = callbackObject;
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

	// Stand-in only: forgets the settings, launches and events.
	public static void ResetState()
	{
		SentEvents.Clear();
		_appsFlyerKey = null;
		_appID = null;
		_isDebug = false;
		_appLaunchCount = 0;
		_validateInAppCallbackObject = null;
		_conversionDataCallbackObject = null;
	}
}
