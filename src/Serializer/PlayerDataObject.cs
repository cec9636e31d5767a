/*
 * Serializable record of one player's saved progress: currencies, timers, owned cars, levels and
 * helmets, missions, daily challenges and settings. Fields marked OptionalField may be absent from
 * saved data without breaking deserialization. The query methods answer ownership and completion
 * checks from the stored sets and mission pools.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System;
using Utils;

namespace Serializer {
[System.Serializable]
public class PlayerDataObject
{
	public int coins;
	public int keys;
	public double nextMissionSummonTime;
	[OptionalField]
	public DateTime nextMissionSkipTime;
	public double nextFreeGiftSummonTime;
	public int missionsCompleted;
	public int currentHelmetP1;
	public int currentHelmetP2;

	public Statistics statistics;
	public Mission currentMission;
	public SaleIAP saleIAP;
	public bool fbLikeRewardReclaimed;

	public int missionSkipTime;
	public string playerIdString;
	/// <summary>
	/// Holds MissionPool objects; HasCompletedMission casts each element to MissionPool, so an
	/// element of any other type throws InvalidCastException.
	/// </summary>
	public ArrayList missionPools;

	//Openable item  ID's
	public SerializableSet<int> openCarIds = new SerializableSet<int>();
	public SerializableSet<int> openLevelIds = new SerializableSet<int>();
	public SerializableSet<int> openHelmetIds = new SerializableSet<int>();

	public DateTime lastVungleShowDate;
	public DateTime networkDateTimeReference;
	public long processorTimeReference;

	public int actualSpaceBikeLimit;
	public int bossMissionLimit;
	public bool alienBossDefeated;
	public int gameDifficulty;
	public SerializableDictionary<int, int> kothHighScores = new SerializableDictionary<int, int>();
	public PlayerProfile playerProfile;
	public DailyReward dailyReward;
	public Settings settings;

	[OptionalField]
	public string saveVersion;
	[OptionalField]
	public DailyChallenge dailyChallenge;
	[OptionalField]
	public DateTime superstarStadiumLastVisitDate;
	[OptionalField]
	public int seenPromotionItemsCount;
	[OptionalField]
	public string countryCode;
	[OptionalField]
	public ArrayList pendingAchievementPopups = new ArrayList();
	[OptionalField]
	public List<string> previousDailyChallenges = new List<string>();
	[OptionalField]
	public List<string> completedDailyChallenges = new List<string>();
	[OptionalField]
	public SerializableSet<string> seenGuideItems = new SerializableSet<string>();
	[OptionalField]
	public string playfabID;
	[OptionalField]
	public string deviceID;
	[OptionalField]
	public SerializableSet<int> completedDailyMissions = new SerializableSet<int>();
	[OptionalField]
	public SerializableDictionary<int, PromotionSeenData> seenPromotionItems = new SerializableDictionary<int, PromotionSeenData>();
	[OptionalField]
	public SerializableSet<int> unlockedDailyMissions = new SerializableSet<int>();
	[OptionalField]
	public bool rateUsPopupShown;

	/// <summary>
	/// Only these four objects are created here; currentMission, playerProfile and dailyChallenge
	/// start null, while the sets and dictionaries come from their field initializers.
	/// </summary>
	public PlayerDataObject() {
		statistics = new Statistics();
		dailyReward = new DailyReward();
		saleIAP = new SaleIAP();
		settings = new Settings();
	}

	public bool HasItem(ItemType itemType, int id) {
		switch (itemType) {
		case ItemType.Car:
			return openCarIds.Contains(id);
		case ItemType.Helmet:
			return openHelmetIds.Contains(id);
		case ItemType.Level:
			return openLevelIds.Contains(id);
		}

		// Any item type other than car, helmet or level counts as not owned.
		return false;
	}

	public bool HasCompletedMission(int id) {
		foreach (MissionPool pool in missionPools) {
			// Returns true if any pool lists the id as finished; with no pools it returns false.
			if (pool.finishedMissionIds.Contains(id)) {
				return true;
			}
		}
		return false;
	}

	public bool HasCompletedDailyMission(int id) {
		return completedDailyMissions.Contains(id);
	}
}
}
