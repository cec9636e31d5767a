// Stand-in for the GameAnalytics SDK: keeps the events sent, in order, and logs each; sends nothing.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public class SentEvent
		{
			// "design", "business" or "error"
			public string category;
			// The design event id, "itemType:itemId" for a business event, or the error message.
			public string eventId;
			// The design value, or the business amount in cents.
			public float value;
			public string currency;
			public GAErrorSeverity severity;

			public override string ToString()
			{
				if (category == "error")
					return category + " " + severity + " " + eventId;
				return category + " " + eventId + " " + value.ToString(CultureInfo.InvariantCulture) + (currency != null ? " " + currency : string.Empty);
			}
		}

		public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

		private static GASettings _settings = new GASettings();

		public static GASettings SettingsGA
		{
			get { return _settings; }
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Send(new SentEvent { category = "design", eventId = eventName, value = eventValue });
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Send(new SentEvent { category = "business", eventId = itemType + ":" + itemId, value = amount, currency = currency });
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Send(new SentEvent { category = "business", eventId = itemType + ":" + itemId, value = amount, currency = currency });
		}

		public static void NewErrorEvent(GAErrorSeverity severity, string message)
		{
			Send(new SentEvent { category = "error", eventId = message, severity = severity });
		}

		// Stand-in only: forgets the events sent and restores the settings.
		public static void ResetState()
		{
			SentEvents.Clear();
			_settings = new GASettings();
		}

		private static void Send(SentEvent sentEvent)
		{
			SentEvents.Add(sentEvent);
			UnityEngine.Debug.Log("GameAnalytics: " + sentEvent);
		}
	}
}
