/*
 * Builds and shows a scrollable list of player statistics and can render them to a PNG image.
 * GetStatisticValues reads the player data held by _gman and turns it into localized title and
 * value pairs. Awake creates one scroll tile per pair, and each later DidEnterMenu only rewrites
 * the values in those same tiles. The share button starts a coroutine that lays the same pairs out
 * two per row on a separate camera and canvas, renders them to a texture, and then destroys
 * everything it created. entriesCount is the row count that this layout depends on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsMenu : MenuScreenBase
{
	#region CONSTANTS

	/// <summary>
	/// Localization keys: each constant is passed to LocalizationManager.GetString to produce an
	/// entry title.
	/// </summary>
	private const string CARS_UNLOCKED = "cars_unlocked";

	private const string MISSIONS_COMPLETED = "missions_completed";

	private const string ARENAS_UNLOCKED = "arenas_unlocked";

	private const string KILLED_BY_METEOR = "killed_by_meteor";

	private const string HELMETS_UNLOCKED = "helmets_unlocked";

	private const string KILLED_BY_WATER = "killed_by_water";

	private const string PLAYED_SINGLE_PLAYER_MATCHES = "singleplayer_matches_played";

	private const string FLAWLESS_VICTORIES = "flawless_victories";

	private const string HEADSHOTS = "headshots";

	private const string MULTIPLAYER_MATCHES_PLAYED = "multiplayer_matches_played";

	private const string UNICORNS_KILLED = "unicorns_killed";

	private const string SINGLEPLAYER_MATCHES_WON = "singleplayer_matches_won";

	private const string TOTAL_PLAYTIME = "total_playtime";

	private const string KOTH_PLAYED = "koth_played";

	private const string FAVORITE_CAR = "favorite_car";

	private const string KOTH_AVERAGE_SCORE = "koth_average_score";

	private const string DEADLIEST_NEMESIS = "deadliest_nemesis";

	private const string HELMETS_SMASHED = "helmets_smashed";

	#endregion

	#region FIELDS

	/// <summary>
	/// Number of entries, padding included, from the last GetStatisticValues call that found
	/// statistics. It keeps its previous value (zero at first) when statistics are null, and
	/// ScreenShotRoutine sizes its rows from it.
	/// </summary>
	private int entriesCount;

	/// <summary>
	/// Tiles created once in Awake, one per entry and in entry order. UpdateStatisticsValues
	/// indexes entries by the same positions, so the order of entries must stay the same between
	/// calls.
	/// </summary>
	private GameObject[] _scrollTileReferences;

	#endregion

	#region PUBLIC FIELDS

	/// <summary>
	/// When set, ScreenShotRoutine writes the encoded PNG to disk; the popup and the achievement
	/// happen whether or not it is set.
	/// </summary>
	public bool saveScreenShot;

	public RectTransform contentGameObject;

	public GameObject scrollTilePrefab;

	public GameObject screenshotCamPrefab;

	public GameObject screenshotCanvasPrefab;

	public GameObject headerTilePrefab;

	public GameObject leftTilePrefab;

	public GameObject rightTilePrefab;

	public GameObject footerTilePrefab;

	public GameObject shareButton;

	#endregion

	#region PROTECTED METHODS

	/// <summary>
	/// Tiles are built here, so the entry count and the titles are fixed from the statistics
	/// present at Awake; later visits only refresh the values.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		InstantiateScrollTiles();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	#endregion

	#region Button Callbacks and event handlers

	public override void DidEnterMenu()
	{
		base.DidEnterMenu();
		// Refreshes the tile values every time the menu is entered, so the numbers reflect play
		// since the tiles were built.
		UpdateStatisticsValues();

		AnalyticsController.GameAnalyticsDesignEvent(new string[]
			{
				"Menu",
				"Enter",
				"Statistics"
			});

		AnalyticsController.FlurryEvent("ENTERED_STATISTICS_SCREEN");
	}
	
	public void ShareButtonOnClick()
	{
		// The capture runs as a coroutine because it waits between rendering and reading the
		// pixels back.
		StartCoroutine(ScreenShotRoutine());
	}

	#endregion

	#region SCROLL RECTS

	/// <summary>
	/// Returns entries in a fixed order: three owned-versus-total rows, then plain counters, then
	/// the favorite and nemesis car names. The array is empty when statistics are null.
	/// </summary>
	private StatisticsMenuEntry[] GetStatisticValues()
	{
		LocalizationManager localizationManager = LocalizationManager.Instance;

		Serializer.Statistics stats = _gman.PlayerData.statistics;
		List<StatisticsMenuEntry> menuEntries = new List<StatisticsMenuEntry>();

		if (stats != null)
		{
			// Get unlocked cars

			int unlockedCars = _gman.PlayerData.openCarIds.Count;
			// The total is the sum of items unlockable by achievement, by slot machine and by IAP.
			// Owned ids are counted against it, e.g. 5 owned of 20 gives (5f / 20) * 100 = 25.
			int cars = _gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.Achievement).Count +
			           _gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count +
			           _gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.IAP).Count;
			float unlockedCarsPercent = ((float) unlockedCars / cars) * 100f;

			Debug.Log("unlocked cars: " + unlockedCars + " available cars: " + cars + " percentage " + unlockedCarsPercent);

			// Get unlocked helmets

			int unlockedHelmets = _gman.PlayerData.openHelmetIds.Count;
			int helmets = _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.Achievement).Count +
			              _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count +
			              _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.IAP).Count;
			float unlockedHelmetsPercent = ((float) unlockedHelmets / helmets) * 100f;

			Debug.Log("unlocked helmets: " + unlockedHelmets + " available helmets: " + helmets + " percentage " + unlockedHelmetsPercent);

			// Get unlocked levels

			int unlockedLevels = _gman.PlayerData.openLevelIds.Count;
			int levels = _gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.Achievement).Count +
			             _gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count +
			             _gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.IAP).Count;
			float unlockedLevelsPercent = ((float) unlockedLevels / levels) * 100f;

			Debug.Log("unlocked levels: " + unlockedLevels + " available levels: " + levels + " percentage " + unlockedLevelsPercent);

			// FORMAT STRINGS

			StringBuilder unlockedString = new StringBuilder();

			// Produces text such as "5/20    25.0%": owned, a slash, the total, four spaces, then
			// the percentage with one decimal.
			unlockedString.Append(unlockedCars);
			unlockedString.Append("/");
			unlockedString.Append(cars);
			unlockedString.Append("    ");
			unlockedString.Append(unlockedCarsPercent.ToString("0.0"));
			unlockedString.Append("%");

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(CARS_UNLOCKED),
				unlockedString.ToString()));

			// A new builder for each row keeps the previous row's text from carrying over.
			unlockedString = new StringBuilder();

			unlockedString.Append(unlockedHelmets);
			unlockedString.Append("/");
			unlockedString.Append(helmets);
			unlockedString.Append("    ");
			unlockedString.Append(unlockedHelmetsPercent.ToString("0.0"));
			unlockedString.Append("%");

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(HELMETS_UNLOCKED),
				unlockedString.ToString()));

			unlockedString = new StringBuilder();

			unlockedString.Append(unlockedLevels);
			unlockedString.Append("/");
			unlockedString.Append(levels);
			unlockedString.Append("    ");
			unlockedString.Append(unlockedLevelsPercent.ToString("0.0"));
			unlockedString.Append("%");

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(ARENAS_UNLOCKED),
				unlockedString.ToString()));

			// NORMAL ENTRIES 
			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(PLAYED_SINGLE_PLAYER_MATCHES),
				stats.GamesPlayed1PScore.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(MULTIPLAYER_MATCHES_PLAYED),
				stats.GamesPlayed2PScore.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(SINGLEPLAYER_MATCHES_WON),
				stats.GamesWon1PScore.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(KOTH_PLAYED),
				stats.GamesPlayed1PKot.ToString()));

			// The KOTH average and the play time in hours are shown with two decimals; the other
			// counters are shown as plain ToString values.
			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(KOTH_AVERAGE_SCORE),
				stats.KotAverageScore.ToString("0.00")));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(HELMETS_SMASHED),
				stats.HelmetSmashed.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(MISSIONS_COMPLETED),
				stats.MissionCompleted.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(KILLED_BY_METEOR),
				stats.KilledByMeteor.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(KILLED_BY_WATER),
				stats.KilledByWater.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(FLAWLESS_VICTORIES),
				stats.FlawlessVictories.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(HEADSHOTS),
				stats.Headshots.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(UNICORNS_KILLED),
				stats.UnicornsKilled.ToString()));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(TOTAL_PLAYTIME),
				stats.TotalPlayTimeHours.ToString("0.00")));

			// The favorite and nemesis car values are themselves used as localization keys, so the
			// shown value is the localized car name.
			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(FAVORITE_CAR),
				localizationManager.GetString(stats.FavoriteCar())));

			menuEntries.Add(new StatisticsMenuEntry(localizationManager.GetString(DEADLIEST_NEMESIS),
				localizationManager.GetString(stats.NemesisCar())));

			// Pads with a blank entry to make the count even, because the screenshot places
			// entries two per row. The eighteen entries added above are already even, so the pad
			// appears only if the count becomes odd.
			if (menuEntries.Count % 2 != 0)
			{
				menuEntries.Add(new StatisticsMenuEntry(string.Empty, string.Empty));
			}

			entriesCount = menuEntries.Count;
		}
		else
		{
			Debug.Log("stats null");
		}

		return menuEntries.ToArray();
	}

	/// <summary>
	/// Sizes the scroll content at 32 units per entry and places tiles downward from the top. With
	/// 18 entries the height is 576, so tile 0 sits at the content's y plus 288 and tile 17 at y
	/// minus 256.
	/// </summary>
	private void InstantiateScrollTiles()
	{
		Debug.Log("instantiating scroll tiles");

		StatisticsMenuEntry[] statisticsValues = GetStatisticValues();
		_scrollTileReferences = new GameObject[statisticsValues.Length];

		float labelTileHeight = 32f;
		float height = statisticsValues.Length * labelTileHeight;

		contentGameObject.sizeDelta = new Vector2(contentGameObject.sizeDelta.x, height);

		Vector2 anchoredPos = contentGameObject.anchoredPosition;

		for (int index = 0; index < statisticsValues.Length; index++)
		{
			GameObject scrollTile = Instantiate(scrollTilePrefab, new Vector3(0, 0, 0), Quaternion.identity);
			// SetParent keeps the world transform by default, which is why local scale is set back
			// to one afterwards.
			scrollTile.GetComponent<RectTransform>().SetParent(contentGameObject);
			scrollTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, anchoredPos.y + height / 2 - index * labelTileHeight);
			scrollTile.transform.localScale = new Vector3(1, 1, 1);
			_scrollTileReferences[index] = scrollTile;

			// Relies on the prefab's Text components being found value first and title second;
			// both use the font of the current language.
			Text[] texts = scrollTile.GetComponentsInChildren<Text>();
			texts[0].text = statisticsValues[index].FieldValue;
			texts[1].text = statisticsValues[index].FieldTitle;

			texts[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
			texts[1].font = LocalizationManager.Instance.GetCurrentFontFamily();
		}
	}

	/// <summary>
	/// Updates only the values, in place, and assumes the current entries line up by index with the
	/// tiles made in Awake. If Awake found no statistics there are no tiles, and nothing changes.
	/// </summary>
	private void UpdateStatisticsValues()
	{
		StatisticsMenuEntry[] statisticsValues = GetStatisticValues();

		for (int index = 0; index < _scrollTileReferences.Length; index++)
		{
			Text[] texts = _scrollTileReferences[index].GetComponentsInChildren<Text>();
			texts[0].text = statisticsValues[index].FieldValue;
		}
	}

	private void ShowScreenshotCapturedPopup()
	{
		Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.NotifyPopup);
		popup.Init("Snap!", "Screenshot Saved to Gallery!", string.Empty, string.Empty, string.Empty, null, Vector2.zero, null, null, 1.5f);
		MenuHandlerScript.ShowPopup(popup);
	}

	private IEnumerator ScreenShotRoutine()
	{
		Debug.Log("screenshot routine");

		// Image layout in pixels: each row is 36 high. With 18 entries that gives 9 rows and 324
		// of content, plus 109 for the header and 45 for the footer, for a 612 by 478 image.
		float labelTileHeight = 36;
		float footerTileHeight = 45;
		float headerHeight = 109;
		// entriesCount / 2 is integer division; because of the padding in GetStatisticValues, no
		// entry is left without a row.
		float contentHeight = Mathf.Floor(entriesCount / 2 * (labelTileHeight));
		float imageHeight = contentHeight + headerHeight + footerTileHeight;

		var statisticValues = GetStatisticValues();
		Debug.Log("static values count: " + statisticValues.Length);

		GameObject screenShotCamObj = Instantiate(screenshotCamPrefab, new Vector3(1000, 0, 0), Quaternion.identity);
		Camera screenShotCam = screenShotCamObj.GetComponent<Camera>();

		GameObject canvasObj = Instantiate(screenshotCanvasPrefab, new Vector3(1000, 0, 0), Quaternion.identity);
		Canvas canvasComponent = canvasObj.GetComponent<Canvas>();
		RectTransform canvasRTransform = canvasObj.GetComponent<RectTransform>();
		canvasRTransform.pivot = new Vector2(0.5f, 1);

		GameObject header = Instantiate(headerTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
		header.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
		// The header, the rows and the footer are all placed relative to imageHeight / 2.
		// Positions step down by the header height, then by 36 per row, then by the content height
		// for the footer.
		header.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2);

		List<GameObject> tilePrefabReferences = new List<GameObject>();

		StatisticsMenuEntry[] statiscticsValues = GetStatisticValues();

		// Each row puts entry 2i on the left and entry 2i + 1 on the right at the same height. The
		// even count keeps 2i + 1 inside the array.
		for (int i = 0; i < entriesCount / 2; i++)
		{
			GameObject leftTile = Instantiate(leftTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
			leftTile.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
			leftTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2 - headerHeight - i * labelTileHeight);

			Text[] leftTiletexts = leftTile.GetComponentsInChildren<Text>();
			leftTiletexts[0].text = statiscticsValues[2 * i].FieldValue;
			leftTiletexts[1].text = statisticValues[2 * i].FieldTitle;
			tilePrefabReferences.Add(leftTile);

			Debug.Log("left tile value: " + leftTiletexts[0].text);
			Debug.Log("left tile title: " + leftTiletexts[1].text);

			leftTiletexts[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
			leftTiletexts[1].font = LocalizationManager.Instance.GetCurrentFontFamily();

			GameObject rightTile = Instantiate(rightTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
			rightTile.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
			rightTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2 - headerHeight - i * labelTileHeight);

			Text[] rightTileTexts = rightTile.GetComponentsInChildren<Text>();
			rightTileTexts[0].text = statiscticsValues[2 * i + 1].FieldValue;
			rightTileTexts[1].text = statisticValues[2 * i + 1].FieldTitle;
			tilePrefabReferences.Add(rightTile);

			Debug.Log("right tile value: " + leftTiletexts[0].text);
			Debug.Log("right tile title: " + leftTiletexts[1].text);

			rightTileTexts[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
			rightTileTexts[1].font = LocalizationManager.Instance.GetCurrentFontFamily();
		}

		GameObject footer = Instantiate(footerTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
		footer.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
		footer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2 - headerHeight - contentHeight);

		// The canvas is switched to render through the screenshot camera only after all the tiles
		// are attached to it.
		canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
		canvasComponent.worldCamera = screenShotCam;

		// The RenderTexture is the camera's target. The Texture2D receives the pixels that
		// ReadPixels copies from the active render texture, so rTex must be made active first.
		Texture2D screenShot = new Texture2D(612, (int) imageHeight, TextureFormat.RGB24, false);
		RenderTexture rTex = new RenderTexture(612, (int) imageHeight, 0, RenderTextureFormat.ARGB32);
		screenShotCam.targetTexture = rTex;
		rTex.Create();

		screenShotCam.Render();

		ShowScreenshotCapturedPopup();

		// Waits half a second between showing the popup and reading the pixels; the camera has
		// already rendered before the wait.
		yield return new WaitForSeconds(0.5f);

		RenderTexture.active = rTex;
		screenShot.ReadPixels(screenShotCam.pixelRect, 0, 0);
		screenShot.Apply();

		// Resets the active render texture to none before the temporary textures are destroyed.
		RenderTexture.active = null;

		byte[] bytes = screenShot.EncodeToPNG();
		Destroy(screenShot);
		Destroy(rTex);

		if (saveScreenShot)
		{
			// The file goes into the parent folder of persistentDataPath. It is named with
			// day-month-year and a time using hh, which is a 12-hour hour with no AM or PM marker.
			System.IO.File.WriteAllBytes(Application.persistentDataPath + "/../" + "ScreenShot-" + System.DateTime.Now.ToString("dd-MM-yyyy-hh-mm-ss") + ".png", bytes);
		}
		// Destroys every object the routine created, including each row tile tracked in
		// tilePrefabReferences.
		Destroy(screenShotCamObj);
		Destroy(canvasObj);
		Destroy(header);
		for (int i = 0; i < tilePrefabReferences.Count; i++)
		{
			Destroy(tilePrefabReferences[i]);
		}
		Destroy(footer);

		// Records the share-stats achievement after cleanup, whether or not the file was written.
		GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.ShareStats, 1);
	}

	#endregion

	#region NESTED TYPES

	/// <summary>
	/// A title and value pair; the blank padding entry uses empty strings for both.
	/// </summary>
	private struct StatisticsMenuEntry
	{
		public string FieldTitle;
		public string FieldValue;

		public StatisticsMenuEntry(string fieldTitle, string fieldValue)
		{
			FieldTitle = fieldTitle;
			FieldValue = fieldValue;
		}
	}

	#endregion
}
