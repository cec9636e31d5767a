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
	public int hardcoreMissionIdAddition = 1000;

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
		EveryplayManager = new EveryplayManager();
		EveryplayManager.Initialize();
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
		string temp = SavePath + ".tmp";
		using (FileStream file = File.Create(temp)) {
			new BinaryFormatter().Serialize(file, PlayerData);
		}
		File.Copy(temp, SavePath, true);
		File.Delete(temp);
	}

	public string CurrentBundleVersionWithoutBuildNumber()
	{
		string[] parts = CurrentBundleVersion.version.Split('.');
		return parts.Length > 3 ? string.Join(".", parts, 0, 3) : CurrentBundleVersion.version;
	}

	public DailyChallenge CurrentDailyChallenge {
		get { return PlayerData.dailyChallenge; }
	}

	public MissionPool CurrentMissionPool {
		get { throw new NotImplementedException("Missions"); }
	}

	public DateTime GetServerOrDeviceTime()
	{
		return DateTime.Now;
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
	public void PlayFlyingCoins(int amount, bool silent = false)
	{
		CoinCounterAnimation counter = FindObjectOfType<CoinCounterAnimation>();
		if (counter != null) {
			counter.PlayCoins(amount, silent);
		}
	}

	public void GiveRewards(Mission mission, bool flag)
	{
		throw new NotImplementedException("Missions");
	}

	public void GiveRewards(Mission.Reward[] rewards, bool flag)
	{
		throw new NotImplementedException("Missions");
	}

	public void MissionCompleted(Mission mission)
	{
		throw new NotImplementedException("Missions");
	}

	public bool IsDailyMissionCompleted(Mission mission)
	{
		throw new NotImplementedException("Missions");
	}

	public Mission GetDailyMission(DateTime date)
	{
		throw new NotImplementedException("Missions");
	}

	public int MissionOffsetForDate(DateTime date)
	{
		throw new NotImplementedException("Missions");
	}

	public bool ShouldShowCampaign(string campaign)
	{
		throw new NotImplementedException("Daily challenges");
	}

	public void UpdateDailyChallenge(bool forceNew)
	{
		throw new NotImplementedException("Daily challenges");
	}
}
