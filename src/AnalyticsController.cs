/*
 * Connects the game to its analytics services. On awake it replaces each GameAnalytics build entry
 * with the current bundle version. On start it configures AppsFlyer and opens a Flurry session,
 * and while enabled it listens for finished Everyplay uploads. IapItemBought raises the static
 * IapBought event and then sends a GameAnalytics business event, attaching the receipt only when
 * both receipt and signature are given. Static helpers send design, error and Flurry events;
 * design and error events are dropped in debug builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Analytics;
using GameAnalyticsSDK;

public class AnalyticsController : SingletonBase<AnalyticsController>
{
	/// <summary>
	/// Raised with the product name and coin amount for every purchase passed to IapItemBought,
	/// before any analytics is sent.
	/// </summary>
	public static event IapBoughtEventHandler IapBought;	
	public delegate void IapBoughtEventHandler(string name, int coinAmount);

	protected override void OnAwake()
	{
		base.OnAwake();

		// Build number to be replaced with current build
		List<string> build = new List<string>();
		// Each configured entry becomes one copy of the current version, so the list keeps its
		// length; two entries give two identical versions.
		foreach (string buildNumber in GameAnalytics.SettingsGA.Build)
		{
			build.Add(GameManager.Instance.CurrentBundleVersionWithoutBuildNumber());
			if (!buildNumber.Equals(GameManager.Instance.CurrentBundleVersionWithoutBuildNumber()))
				Debug.Log("Replacing GA build number: " + buildNumber + " with current build number: " + GameManager.Instance.CurrentBundleVersionWithoutBuildNumber());
		}
		// The new list is assigned only after the loop, so Build is never changed while it is
		// being enumerated.
		GameAnalytics.SettingsGA.Build = build;
	}

	private void Start()
	{
		// AppsFlyer
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        if (Debug.isDebugBuild)
        {
            AppsFlyer.setIsDebug(true);
        }
		// The receiver object and its callback methods are given as strings, so they must match
		// that object's name and method names exactly.
		AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
		AppsFlyer.trackAppLaunch();

		// Flurry
		FlurryAndroid.SetLogEnabled(false);
		
		Flurry.Instance.StartSession("YOUR_FLURRY_API_KEY_1", "YOUR_FLURRY_API_KEY_2");
	}

	void OnEnable()
	{
		Everyplay.UploadDidComplete += EveryplayVideoUploadComplete;
	}

	void OnDisable()
	{
		Everyplay.UploadDidComplete -= EveryplayVideoUploadComplete;
	}

	public void IapItemBought(string sku, string itemType, int coinAmount, string purchaseReceipt, string purchaseSignature)
	{
		string productName = GameManager.Instance.IAPManager.GetProductName(sku);
		// Listeners are notified first, so they still hear about the purchase even if the market
		// lookup or the analytics call below fails.
		OnIapBought(productName, coinAmount);

		Debug.Log ("IapItemBought - sku: " + sku);

		IAPManager.MarketItemInfo itemInfo = GameManager.Instance.IAPManager.GetMarketItemInfo(sku);

		// Check if is android purchase or restored purchase to know if the receipt is available
		if (purchaseReceipt != null && purchaseSignature != null)
		{
			Debug.Log("Sending GameAnalytics Android business event NewBusinessEventGooglePlay itemID: " + itemInfo.itemID 
	          + ", price: " + itemInfo.localizedPrice);
			// The price is multiplied by 100 and cast to int, which truncates toward zero; a price
			// of 4.5 is sent as 450.
			GameAnalytics.NewBusinessEventGooglePlay(itemInfo.currencyCode, (int)(itemInfo.localizedPrice * 100), itemType,
				itemInfo.itemID, "cart", purchaseReceipt, purchaseSignature);
		}
		else
		{
  			Debug.Log("Sending GameAnalytics Android business event NewBusinessEvent itemID: " + itemInfo.itemID);
			GameAnalytics.NewBusinessEvent(itemInfo.currencyCode, (int)(itemInfo.localizedPrice * 100), itemType, 
				itemInfo.itemID, "cart");

		}
	}

	private void EveryplayVideoUploadComplete(int videoID)
	{
		GameAnalyticsDesignEvent(new string[] { "Everyplay", "Video upload", "Completed" });
		FlurryEvent("EVERYPLAY_VIDEO_SHARED");
	}

	public static void GameAnalyticsErrorEvent(
        GAErrorSeverity severity,           // Severity of the error.
        string message       // Message describing error.
		)
	{
		// Error events are sent only from release builds and only with a non-empty message.
		if (Debug.isDebugBuild || message.Equals(String.Empty))
			return ;

		GameAnalytics.NewErrorEvent(severity, message);
		Debug.Log("New GameAnalyticsErrorEvent " + severity + ", msg: " + message);
	}

	// Design event
	public static void GameAnalyticsDesignEvent(
        string[] eventName,  // Name of the event without fist two parts.
        float eventValue = 0.0f      // Value sent with the event.
        )
	{
        if (Debug.isDebugBuild) return;

		// A design event needs between one and five parts; anything outside that range is logged
		// and not sent.
		if (eventName == null || eventName.Length == 0)
		{
			Debug.LogError("Trying to send GameAnalytics event with empty params");
			return ;
		}
		if (eventName.Length > 5)
		{
			Debug.LogError("Trying to send GameAnalytics event with too many params");
			return ;
		}

		// Parts are joined with colons, so { "Everyplay", "Video upload", "Completed" } becomes
		// "Everyplay:Video upload:Completed".
		string eventParams = eventName[0];

		for (int i = 1; i < eventName.Length; i++)
		{
			eventParams += ":" + eventName[i];
		}

		GameAnalytics.NewDesignEvent(eventParams, eventValue);
		Debug.Log("New GameAnalyticsDesignEvent " + eventParams + eventValue);
	}

	public static void FlurryEvent(string eventName, Dictionary<string, string> parameters)
	{
		Flurry.Instance.LogEvent(eventName, parameters);
	}

	public static void FlurryEvent(string eventName)
	{
		Flurry.Instance.LogEvent(eventName);
	}
	
	private string readIOSReceipt(string originalReceiptUrl)
	{
		string filePath = string.Empty;

		if(originalReceiptUrl.StartsWith("file://"))
		{
			filePath = originalReceiptUrl.Substring(7);
		} else
		{
			filePath =  originalReceiptUrl;
		}
		byte[] receiptData = File.ReadAllBytes(filePath);

		// The receipt file is returned as Base64 text, not as raw bytes.
		return Convert.ToBase64String(receiptData);
	}


	private void OnIapBought(string name, int coinAmount)
	{
		// Checking for null means the event is raised only when there is at least one subscriber.
		if(IapBought != null)
		{
			IapBought(name, coinAmount);
		}
	}

}
