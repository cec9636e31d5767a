using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Serializer;
using Utils;

/// <summary>
/// Holds the player's saved data and the state shared by the menus and the matches; it persists
/// across scenes.
/// </summary>
public class GameManager : SingletonBase<GameManager>
{
	public enum MultiplayerMode
	{
		Classic,
		Football
	}

	private const string SaveFileName = "playerdata.dat";
	private static readonly string[] DefaultOnSettings = { "MusicEnabled", "SoundFXEnabled", "RandomObjectsEnabled", "EveryplayEnabled" };
	// The slot machine items a new player owns from the start.
	private static readonly int[] StarterCarIds = { 1, 2 };
	private static readonly int[] StarterHelmetIds = { 1, 2 };
	private static readonly int[] StarterLevelIds = { 1, 2 };
	// The daily challenges, given in this order; one that ran is not given again until all have.
	private static readonly DailyChallenge[] DailyChallenges = {
		new DailyChallenge { descriptionKey = "daily_challenge_drown_once", conditionType = Mission.EndConditionType.WaterKills, requirement = 1, rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 25) } },
		new DailyChallenge { descriptionKey = "daily_challenge_drown_three", descriptionReplaceStrings = new[] { "three" }, conditionType = Mission.EndConditionType.WaterKills, requirement = 3, rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 50) } },
		new DailyChallenge { descriptionKey = "daily_challenge_drown_five", descriptionReplaceStrings = new[] { "five" }, conditionType = Mission.EndConditionType.WaterKills, requirement = 5, rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 100) } }
	};
	// The cross-promotion campaigns that are on.
	private static readonly string[] Campaigns = { "SportsSoccerPopup", "SportsEndscreen" };

	public PlayerDataObject PlayerData;
	public MatchSettings matchSettings = new MatchSettings();
	public MultiplayerSettings multiplayerSettings = new MultiplayerSettings();
	public ResourceManager resourceManager;
	public StadiumManager stadiumManager;
	public EveryplayManager EveryplayManager;
	public IAPManager IAPManager;
	public AchievementManager AchievementManager;

	public GameMode selectedGameMode;
	public Scenes activeScene;
	public LevelTheme currentGameTheme;
	public Mission currentMission;
	public DateTime today;
	public int selectedDailyMission = -1;
	public int hardcoreMissionIdAddition = 10000;

	public int starterCarCount;
	public int starterHelmetCount;
	public int starterLevelCount;

	public int footballScore1;
	public int footballScore2;
	public int footballCrossPromoCounter;
	public int secondsSurvided;
	public int coinsAwardedFromMission;
	public bool missionCompletedForFirstTime;
	public bool adWatched;
	public bool showRateUsPopup;
	public bool randomMirrorMatchesOn;
	public bool randomItemsDisabledInDebug;
	// A screen that the menu opens over its first one when it starts, then forgets.
	public Menus? menuToOpen;

	protected override void OnAwake()
	{
		base.OnAwake();
		// Settings that read 1 as on and -1 as off start on for a fresh install.
		foreach (string key in DefaultOnSettings) {
			if (!PlayerPrefs.HasKey(key)) {
				PlayerPrefs.SetInt(key, 1);
			}
		}
		today = DateTime.Today;
		starterCarCount = StarterCarIds.Length;
		starterHelmetCount = StarterHelmetIds.Length;
		starterLevelCount = StarterLevelIds.Length;
		resourceManager = new ResourceManager();
		stadiumManager = new StadiumManager();
		IAPManager = new IAPManager();
		AchievementManager = new AchievementManager();
		LoadGame();
		UpdateDailyChallenge(false);
		LoadMissionPools();
		EveryplayManager = new EveryplayManager();
		EveryplayManager.Initialize();
		BaseScene.PlayerScored += AskForRatingAfterAWin;
	}

	// A match won by the player asks for a rating in the next menu, until the popup was shown once.
	private void AskForRatingAfterAWin(int player, int score, bool playerWon)
	{
		if (playerWon && player == 1 && !matchSettings.p1AIOn && !PlayerData.rateUsPopupShown) {
			showRateUsPopup = true;
		}
	}

	private static string SavePath {
		get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
	}

	public void LoadGame()
	{
		if (File.Exists(SavePath)) {
			using (FileStream file = File.OpenRead(SavePath)) {
				PlayerData = (PlayerDataObject)new BinaryFormatter().Deserialize(file);
			}
			Debug.Log("Save loaded from " + SavePath);
		} else {
			PlayerData = NewPlayerData();
			Debug.Log("No save found, new player created");
			SaveGame();
		}
		FillMissingCollections(PlayerData);
	}

	private PlayerDataObject NewPlayerData()
	{
		PlayerDataObject data = new PlayerDataObject();
		data.missionPools = new ArrayList();
		data.playerIdString = Guid.NewGuid().ToString();
		data.saveVersion = CurrentBundleVersion.version;
		data.currentHelmetP1 = 0;
		data.currentHelmetP2 = 0;
		data.openCarIds.UnionWith(StarterCarIds);
		data.openHelmetIds.UnionWith(StarterHelmetIds);
		data.openLevelIds.UnionWith(StarterLevelIds);
		return data;
	}

	// Fields added after the first release load as null from older saves.
	private static void FillMissingCollections(PlayerDataObject data)
	{
		if (data.missionPools == null) data.missionPools = new ArrayList();
		if (data.pendingAchievementPopups == null) data.pendingAchievementPopups = new ArrayList();
		if (data.previousDailyChallenges == null) data.previousDailyChallenges = new List<string>();
		if (data.completedDailyChallenges == null) data.completedDailyChallenges = new List<string>();
		if (data.seenGuideItems == null) data.seenGuideItems = new SerializableSet<string>();
		if (data.completedDailyMissions == null) data.completedDailyMissions = new SerializableSet<int>();
		if (data.seenPromotionItems == null) data.seenPromotionItems = new SerializableDictionary<int, PromotionSeenData>();
		if (data.unlockedDailyMissions == null) data.unlockedDailyMissions = new SerializableSet<int>();
		if (data.kothHighScores == null) data.kothHighScores = new SerializableDictionary<int, int>();
		if (data.statistics == null) data.statistics = new Statistics();
	}

	public void SaveGame()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		using (FileStream file = File.Create(SavePath)) {
			new BinaryFormatter().Serialize(file, PlayerData);
		}
	}

	public string CurrentBundleVersionWithoutBuildNumber()
	{
		string[] parts = CurrentBundleVersion.version.Split('.');
		return parts.Length > 3 ? string.Join(".", parts, 0, 3) : CurrentBundleVersion.version;
	}

	public DailyChallenge CurrentDailyChallenge {
		get { return PlayerData.dailyChallenge; }
	}

	/// <summary>
	/// The pool of the current mission; without one, the first pool with a mission left to finish,
	/// or the last pool once all are finished.
	/// </summary>
	public MissionPool CurrentMissionPool {
		get {
			MissionPool result = null;
			foreach (MissionPool pool in PlayerData.missionPools) {
				if (currentMission != null && pool.missions.Exists(m => m.id == currentMission.id || (m.hardcoreVersion != null && m.hardcoreVersion.id == currentMission.id))) {
					return pool;
				}
				if (result == null || result.finishedMissionIds.Count >= result.missions.Count) {
					result = pool;
				}
			}
			return result;
		}
	}

	// The device's time of day on the game's date, which the debug tools' date picker can set.
	public DateTime GetServerOrDeviceTime()
	{
		return today.Date + DateTime.Now.TimeOfDay;
	}

	public bool HasInternetConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public int GetKothHighScoreForLevel(int id)
	{
		int score;
		return PlayerData.kothHighScores.TryGetValue(id, out score) ? score : 0;
	}

	public void SetKothHighScoreForLevel(int id, int currentScore)
	{
		PlayerData.kothHighScores[id] = currentScore;
		SaveGame();
	}

	public void StopEveryplayRecordingAfterDelay(float delay)
	{
		StartCoroutine(StopEveryplayRecording(delay));
	}

	private IEnumerator StopEveryplayRecording(float delay)
	{
		yield return new WaitForSeconds(delay);
		EveryplayManager.StopRecording();
	}

	public CarBehavior GetCar(int id)
	{
		return resourceManager.GetCar(id);
	}

	public Arena GetLevel(int levelId)
	{
		return Resources.Load<GameObject>("Levels/level" + levelId).GetComponent<Arena>();
	}

	public void AddItemToPlayersCollection(ItemType itemType, int id)
	{
		AddItemToPlayersCollection(itemType, id, false, false);
	}

	/// <summary>
	/// With showPopup, an item that an achievement unlocks is queued for its "you got" popup on the
	/// next menu entered.
	/// </summary>
	public void AddItemToPlayersCollection(ItemType itemType, int id, bool save, bool showPopup)
	{
		switch (itemType) {
		case ItemType.Car:
			PlayerData.openCarIds.Add(id);
			break;
		case ItemType.Helmet:
			PlayerData.openHelmetIds.Add(id);
			break;
		case ItemType.Level:
			PlayerData.openLevelIds.Add(id);
			break;
		}
		if (showPopup && StaticDataObjects.GetAchievementConditionForItem(itemType, id) != null) {
			PlayerData.pendingAchievementPopups.Add(new StaticDataObjects.AchievementItem { type = itemType, id = id });
		}
		if (save) {
			SaveGame();
		}
	}

	public List<int> GetUnlockedItems(ItemType itemType, UnlockedBy unlockedBy)
	{
		List<int> items = new List<int>();
		foreach (ContentInfo info in GetAllUnlockableItems(itemType, unlockedBy)) {
			if (PlayerData.HasItem(itemType, info.id)) {
				items.Add(info.id);
			}
		}
		return items;
	}

	public HashSet<int> GetLockedItems(ItemType itemType, UnlockedBy unlockedBy)
	{
		HashSet<int> items = new HashSet<int>();
		foreach (ContentInfo info in GetAllUnlockableItems(itemType, unlockedBy)) {
			if (!PlayerData.HasItem(itemType, info.id)) {
				items.Add(info.id);
			}
		}
		return items;
	}

	public List<ContentInfo> GetAllUnlockableItems(ItemType itemType, UnlockedBy unlockedBy)
	{
		ContentInfo[] content = resourceManager.levelContentArray;
		if (itemType == ItemType.Car) {
			content = resourceManager.carContentArray;
		} else if (itemType == ItemType.Helmet) {
			content = resourceManager.helmetContentArray;
		}
		return new List<ContentInfo>(content).FindAll(info => info.unlockedBy == unlockedBy);
	}

	/// <summary>
	/// Grants the items of this type whose achievement condition is met and not yet owned, and
	/// returns their conditions; the caller saves.
	/// </summary>
	public List<StaticDataObjects.AchievementCondition> UnlockItems(ItemType itemType)
	{
		List<StaticDataObjects.AchievementCondition> unlocked = new List<StaticDataObjects.AchievementCondition>();
		foreach (StaticDataObjects.AchievementCondition condition in StaticDataObjects.AchievementConditions) {
			if (condition.itemTypeToBeUnlocked == itemType && !PlayerData.HasItem(itemType, condition.itemToBeUnlockedID)
				&& AchievementManager.IsConditionMet(condition)) {
				AddItemToPlayersCollection(itemType, condition.itemToBeUnlockedID);
				unlocked.Add(condition);
			}
		}
		return unlocked;
	}

	/// <summary>
	/// Owning the golden helmet (999) doubles coin rewards.
	/// </summary>
	public int GetRewardMultiplier()
	{
		return PlayerData.openHelmetIds.Contains(999) ? 2 : 1;
	}

	/// <summary>
	/// Runs the menu's coin counter up or down by amount, which is already in the balance; the
	/// callers that pay a reward pass true, which lets the coins fly.
	/// </summary>
	public void PlayFlyingCoins(int amount, bool showCoins = false)
	{
		CoinCounterAnimation counter = FindObjectOfType<CoinCounterAnimation>();
		if (counter != null) {
			counter.PlayCoins(amount, showCoins);
		}
	}

	public void GiveRewards(Mission mission, bool includeCoins)
	{
		GiveRewards(mission.rewards, includeCoins);
	}

	/// <summary>
	/// Coins are paid times the reward multiplier only with includeCoins; a car, arena or helmet
	/// is added to the collection and queued for its gift popup on the next menu entered.
	/// </summary>
	public void GiveRewards(Mission.Reward[] rewards, bool includeCoins)
	{
		foreach (Mission.Reward reward in rewards) {
			switch (reward.type) {
			case Mission.RewardType.Coins:
				if (includeCoins) {
					PlayerData.coins += reward.value * GetRewardMultiplier();
				}
				break;
			case Mission.RewardType.Keys:
				PlayerData.keys += reward.value;
				break;
			case Mission.RewardType.Car:
			case Mission.RewardType.Level:
			case Mission.RewardType.Helmet:
				ItemType itemType = reward.type == Mission.RewardType.Car ? ItemType.Car : reward.type == Mission.RewardType.Level ? ItemType.Level : ItemType.Helmet;
				AddItemToPlayersCollection(itemType, reward.value);
				PlayerData.pendingAchievementPopups.Add(new GiftItem(reward.type, reward.value, "you_got", "mission_gift"));
				break;
			}
		}
		SaveGame();
	}

	/// <summary>
	/// Records the finished mission (a daily one by its day) and unlocks the mission after it in
	/// its pool; missionCompletedForFirstTime and the mission's firstCompletion tell whether it was
	/// finished before.
	/// </summary>
	public void MissionCompleted(Mission mission)
	{
		if (mission.id >= 20000) {
			missionCompletedForFirstTime = PlayerData.completedDailyMissions.Add(mission.dayOffset);
		} else {
			MissionPool pool = GetMissionPool(mission.poolId);
			missionCompletedForFirstTime = pool.finishedMissionIds.Add(mission.id);
			int index = pool.missions.FindIndex(m => m.id == mission.id || (m.hardcoreVersion != null && m.hardcoreVersion.id == mission.id));
			if (mission.isHardcoreVersion) {
				pool.hardcoreMissionsUnlocked = Math.Max(pool.hardcoreMissionsUnlocked, index + 2);
			} else {
				pool.missionsUnlocked = Math.Max(pool.missionsUnlocked, index + 2);
			}
			if (missionCompletedForFirstTime) {
				pool.missionsCompleted++;
			}
		}
		if (missionCompletedForFirstTime) {
			PlayerData.missionsCompleted++;
			PlayerData.statistics.MissionCompleted++;
		}
		mission.firstCompletion = missionCompletedForFirstTime;
		SaveGame();
	}

	public bool IsDailyMissionCompleted(Mission mission)
	{
		return PlayerData.HasCompletedDailyMission(mission.dayOffset);
	}

	/// <summary>
	/// The daily missions take turns, one a day; each day's mission is new on every call and has
	/// its own id, 20100 plus the day's offset.
	/// </summary>
	public Mission GetDailyMission(DateTime date)
	{
		MissionTemplate[] templates = Resources.LoadAll<MissionTemplate>("MissionLayouts/DailyMissions");
		int offset = MissionOffsetForDate(date);
		Mission mission = MissionTemplateConverter.ConvertTemplateToMission(templates[offset % templates.Length]);
		mission.id = 20100 + offset;
		mission.dayOffset = offset;
		mission.date = date.Date;
		return mission;
	}

	/// <summary>
	/// Days from the first day of daily missions, 1 January 2016, to the date.
	/// </summary>
	public int MissionOffsetForDate(DateTime date)
	{
		return (date.Date - new DateTime(2016, 1, 1)).Days;
	}

	public bool ShouldShowCampaign(string campaign)
	{
		return Array.IndexOf(Campaigns, campaign) >= 0;
	}

	public void UpdateDailyChallenge(bool forceNew)
	{
		DateTime now = GetServerOrDeviceTime();
		DailyChallenge current = PlayerData.dailyChallenge;
		if (!forceNew && current != null && now < current.deadline)
			return;

		List<string> previous = PlayerData.previousDailyChallenges;
		DailyChallenge next = Array.Find(DailyChallenges, c => !previous.Contains(c.descriptionKey));
		if (next == null) {
			// All have run: the round starts again, with another than the one that just ended.
			previous.Clear();
			next = Array.Find(DailyChallenges, c => current == null || c.descriptionKey != current.descriptionKey);
		}
		previous.Add(next.descriptionKey);
		PlayerData.dailyChallenge = new DailyChallenge {
			descriptionKey = next.descriptionKey,
			descriptionReplaceStrings = next.descriptionReplaceStrings,
			conditionType = next.conditionType,
			requirement = next.requirement,
			rewards = next.rewards,
			deadline = now.Date.AddDays(1)
		};
		SaveGame();
	}

	/// <summary>
	/// Gives every stadium its pool of missions, in the order of the stadium types; a pool is
	/// saved with the player's progress, its missions are built anew.
	/// </summary>
	private void LoadMissionPools()
	{
		stadiumManager.Initialize();
		MissionPoolType[] types = (MissionPoolType[])stadiumManager.availableStadiums.Clone();
		Array.Sort(types);
		foreach (MissionPoolType type in types) {
			MissionPool pool = GetMissionPool(type);
			if (pool == null) {
				pool = new MissionPool();
				pool.id = type;
				pool.finishedMissionIds = new SerializableSet<int>();
				PlayerData.missionPools.Add(pool);
			}
			pool.missions = new List<Mission>(stadiumManager.GetStadiumMissions(type).Values);
			pool.nameKey = "stadium_" + type.ToString().ToLowerInvariant();
		}
	}

	private MissionPool GetMissionPool(MissionPoolType type)
	{
		foreach (MissionPool pool in PlayerData.missionPools) {
			if (pool.id == type) {
				return pool;
			}
		}
		return null;
	}
}
