using System;
using UnityEngine;

/// <summary>
/// Shows the ad network's videos, interstitials and offer wall. A rewarded video's reward is paid
/// once the network reports the video as watched.
/// </summary>
public class SuperSonicHelper : SingletonBase<SuperSonicHelper>
{
	private Utils.AdRewardType _rewardType;
	private int _rewardValue;
	private bool _rewardPending;

	protected override void OnAwake()
	{
		SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewarded;
		SupersonicEvents.onRewardedVideoShowFailEvent += RewardedVideoShowFailed;
	}

	void OnDestroy()
	{
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewarded;
		SupersonicEvents.onRewardedVideoShowFailEvent -= RewardedVideoShowFailed;
	}

	/// <summary>
	/// Coins pays value times the reward multiplier; doubleReward is the doubled total the player
	/// was shown and is not paid again.
	/// </summary>
	public void ShowRewardedVideo(Utils.AdRewardType rewardType, string placementName, int value, int doubleReward = 0)
	{
		_rewardType = rewardType;
		_rewardValue = value;
		_rewardPending = true;
		Supersonic.Agent.showRewardedVideo(placementName);
	}

	public void LoadInterstitial()
	{
		Supersonic.Agent.loadInterstitial();
	}

	public void ShowOfferWall()
	{
		Supersonic.Agent.showOfferwall();
	}

	private void RewardedVideoAdRewarded(string placementName, string rewardName, int rewardAmount)
	{
		SupersonicPlacement placement = new SupersonicPlacement(placementName, rewardName, rewardAmount);
		Debug.Log("Rewarded video watched: " + placement);

		if (!_rewardPending)
		{
			return;
		}
		_rewardPending = false;

		GameManager gman = GameManager.Instance;
		switch (_rewardType)
		{
			case Utils.AdRewardType.Coins:
				gman.PlayerData.coins += _rewardValue * gman.GetRewardMultiplier();
				gman.SaveGame();
				break;

			case Utils.AdRewardType.UnlockDailyMission:
				CalendarController calendar = FindObjectOfType<CalendarController>();
				if (calendar != null)
				{
					calendar.ResolvePendingDailyMission();
				}
				else
				{
					Debug.LogError("ERROR! no calendar to unlock the daily mission in");
				}
				break;

			case Utils.AdRewardType.SkipMission:
				// The next mission of the current one's track unlocks, and the next skip waits a day.
				Serializer.MissionPool pool = gman.CurrentMissionPool;
				if (gman.currentMission != null && gman.currentMission.isHardcoreVersion)
				{
					pool.hardcoreMissionsUnlocked++;
				}
				else
				{
					pool.missionsUnlocked++;
				}
				gman.PlayerData.nextMissionSkipTime = DateTime.Now.AddDays(1);
				gman.SaveGame();
				MissionRingView ring = FindObjectOfType<MissionRingView>();
				if (ring != null)
				{
					ring.RefreshCards();
					ring.MoveToLastOpenMission();
				}
				break;
		}
	}

	private void RewardedVideoShowFailed(int errorCode, string description)
	{
		SupersonicError error = new SupersonicError(errorCode, description);
		Debug.Log("Rewarded video failed: " + error);
		_rewardPending = false;
	}
}
