// Stand-in for the Supersonic ad SDK's agent: shows no ad. A rewarded video is available only after
// a test's own SetRewardedVideoAvailable(true); showing it then raises the opened, rewarded and
// closed callbacks at once. Interstitials and the offerwall are never available.
public class SupersonicAgent
{
	public const int NoAdsToShowErrorCode = 1;

	private bool _rewardedVideoAvailable;

	public bool isRewardedVideoAvailable()
	{
		return _rewardedVideoAvailable;
	}

	public void showRewardedVideo(string placementName)
	{
		if (!_rewardedVideoAvailable)
		{
			UnityEngine.Debug.Log("Supersonic: no rewarded video to show for placement " + placementName);
			SupersonicEvents.RaiseRewardedVideoShowFail(NoAdsToShowErrorCode, "No rewarded video available");
			return;
		}

		UnityEngine.Debug.Log("Supersonic: showing rewarded video for placement " + placementName);
		SupersonicEvents.RaiseRewardedVideoAdOpened();
		SupersonicEvents.RaiseRewardedVideoAdRewarded(placementName, string.Empty, 0);
		SupersonicEvents.RaiseRewardedVideoAdClosed();
	}

	public void loadInterstitial()
	{
		UnityEngine.Debug.Log("Supersonic: no interstitial to load");
		SupersonicEvents.RaiseInterstitialLoadFailed(NoAdsToShowErrorCode, "No interstitial available");
	}

	public void showOfferwall()
	{
		UnityEngine.Debug.Log("Supersonic: no offerwall to show");
		SupersonicEvents.RaiseOfferwallShowFailed(NoAdsToShowErrorCode, "No offerwall available");
	}

	// Stand-in only: a rewarded video becomes available, or stops being available, and the
	// availability callback says so.
	public void SetRewardedVideoAvailable(bool available)
	{
		if (available == _rewardedVideoAvailable)
			return;

		_rewardedVideoAvailable = available;
		SupersonicEvents.RaiseRewardedVideoAvailabilityChanged(available);
	}
}
