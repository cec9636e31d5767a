/*
 * Builds UI widgets from bare GameObjects and drives them through their button and pointer events,
 * checking which tabs, sprites, tints and values result. Most helpers create the object inactive,
 * add the component and set its fields, and only then activate it. Unity defers Awake and OnEnable
 * on an inactive object until activation, so the components see those fields from their first
 * callback. Tests usually step once before checking initial state. The debug-tools tests share
 * DebugPanel, SelectButton and Row: the panel's scroll view shows one row per content item, and
 * Row finds a row by its id text. Tests that reach GameManager, AudioManager or localization call
 * Boot first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : TestBase
{
	/// <summary>
	/// Parents a new named object under parent and returns the component added to it.
	/// </summary>
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	static DebugToolsTabButton TabButton(GameObject parent, DebugToolsTabID id)
	{
		var go = new GameObject(id + "Button");
		// id must be set before activation, because the tab button's Awake and OnEnable wait until
		// the object is reactivated.
		go.SetActive(false);
		go.transform.SetParent(parent.transform);
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		var b = go.AddComponent<DebugToolsTabButton>();
		b.id = id;
		go.SetActive(true);
		return b;
	}

	[Fact]
	public void DebugTabButtonsSwitchTheTabs()
	{
		var panel = new GameObject("DebugTools");
		panel.SetActive(false);
		var controller = panel.AddComponent<DebugToolsTabViewController>();
		controller.defaultTab = DebugToolsTabID.HELMET;
		panel.SetActive(true);
		var cars = Child<DebugToolsTab>(panel, "Cars");
		cars.tabID = DebugToolsTabID.CAR;
		var helmets = Child<DebugToolsTab>(panel, "Helmets");
		helmets.tabID = DebugToolsTabID.HELMET;
		DebugToolsTabButton carButton = TabButton(panel, DebugToolsTabID.CAR);
		DebugToolsTabButton helmetButton = TabButton(panel, DebugToolsTabID.HELMET);
		// After one step the default helmet tab shows, the car tab is hidden, and the car button
		// is tinted below full red.
		EngineHost.Step();
		Assert.False(cars.gameObject.activeSelf);
		Assert.True(helmets.gameObject.activeSelf);
		Assert.True(carButton.GetComponent<Image>().color.r < 1f);

		// Clicking swaps the visible tab and the tints: white for the chosen button, 0.6 grey for
		// the other.
		carButton.GetComponent<Button>().onClick.Invoke();
		Assert.True(cars.gameObject.activeSelf);
		Assert.False(helmets.gameObject.activeSelf);
		Assert.Equal(Color.white, carButton.GetComponent<Image>().color);
		Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1f), helmetButton.GetComponent<Image>().color);
	}

	static DebugToolsNumberSelector Spinner(int min, int max, int initial)
	{
		var go = new GameObject("Spinner");
		go.SetActive(false);
		var s = go.AddComponent<DebugToolsNumberSelector>();
		s.minValue = min;
		s.maxValue = max;
		s.initialValue = initial;
		// The number label and the UpButton and DownButton children exist before the object is
		// activated.
		s.numberLabel = Child<Text>(go, "Number");
		foreach (string name in new[] { "UpButton", "DownButton" }) Child<Button>(go, name);
		go.SetActive(true);
		return s;
	}

	[Fact]
	public void NumberSpinnerStaysWithinItsBounds()
	{
		DebugToolsNumberSelector s = Spinner(0, 2, 1);
		// Listeners are wired by hand here. The spinner is expected to clamp: from 1 a second up
		// stays at 2, and four downs from 2 stop at 0.
		s.UpOnClick.AddListener(s.UpButtonPressed);
		s.DownOnClick.AddListener(s.DownButtonPressed);
		s.UpOnClick.Invoke();
		s.UpOnClick.Invoke();
		Assert.Equal(2, s.Value);
		Assert.Equal("2", s.numberLabel.text);
		for (int i = 0; i < 4; i++) s.DownOnClick.Invoke();
		Assert.Equal(0, s.Value);

		// Bounds given in reverse are expected to be swapped to 3..9, with the initial 12 clamped
		// to the new maximum 9.
		DebugToolsNumberSelector reversed = Spinner(9, 3, 12);
		Assert.Equal(3, reversed.MinValue);
		Assert.Equal(9, reversed.MaxValue);
		Assert.Equal(9, reversed.Value);
	}

	[Fact]
	public void TabControllerSwitchesTabsAndDimsTheOthers()
	{
		var root = new GameObject("Tabs");
		root.SetActive(false);
		// The test expects defaultTab 2 to select the second view, BagTabView.
		// RadioButtonController below selects its second button with defaultButton 1.
		root.AddComponent<TabController>().defaultTab = 2;
		TabView shop = Child<TabView>(root, "ShopTabView");
		TabView bag = Child<TabView>(root, "BagTabView");
		var buttons = new TabSpriteButton[2];
		int n = 0;
		foreach (string name in new[] { "ShopTabButton", "BagTabButton" })
		{
			var go = new GameObject(name);
			go.transform.SetParent(root.transform);
			go.AddComponent<Image>();
			go.AddComponent<Button>();
			Child<Image>(go, "Icon");
			var b = go.AddComponent<TabSpriteButton>();
			// The sprites carry names only so the assertions can tell which one a button shows.
			b.activeSprite = new Sprite { name = "on" };
			b.inactiveSprite = new Sprite { name = "off" };
			buttons[n++] = b;
		}
		root.SetActive(true);
		// Initially the shop view is hidden and its button shows the off sprite. Clicking it shows
		// the shop, hides the bag and tints the bag button's first child, its Icon image, to 0.6
		// red.
		EngineHost.Step();
		Assert.False(shop.gameObject.activeSelf);
		Assert.True(bag.gameObject.activeSelf);
		Assert.Equal("off", buttons[0].GetComponent<Image>().sprite.name);

		buttons[0].GetComponent<Button>().onClick.Invoke();
		Assert.True(shop.gameObject.activeSelf);
		Assert.False(bag.gameObject.activeSelf);
		Assert.Equal("on", buttons[0].GetComponent<Image>().sprite.name);
		Assert.Equal(0.6f, buttons[1].transform.GetChild(0).GetComponent<Image>().color.r, 3);
	}

	[Fact]
	public void RadioButtonsKeepOneChoice()
	{
		var root = new GameObject("Radio");
		root.SetActive(false);
		// Two icon buttons and one simple button share the controller. defaultButton 1 toggles
		// icons[1], and the simple button starts tinted to 0.6 red.
		root.AddComponent<RadioButtonController>().defaultButton = 1;
		var icons = new IconRadioButton[2];
		for (int i = 0; i < 2; i++)
		{
			icons[i] = Child<IconRadioButton>(root, "Icon" + i);
			icons[i].toggledIcon = new Sprite { name = "toggled" };
			icons[i].untoggledIcon = new Sprite { name = "untoggled" };
		}
		var simple = Child<SimpleIconRadioButton>(root, "Simple");
		root.SetActive(true);
		EngineHost.Step();
		Assert.Equal("toggled", icons[1].GetComponent<Image>().sprite.name);
		Assert.Equal("untoggled", icons[0].GetComponent<Image>().sprite.name);
		Assert.Equal(0.6f, simple.GetComponent<Image>().color.r, 3);

		// Clicking another button untoggles the previous one, so only one stays chosen: the simple
		// button turns white and icons[1] falls back to its untoggled sprite.
		simple.GetComponent<Button>().onClick.Invoke();
		Assert.True(simple.IsToggled);
		Assert.False(icons[1].IsToggled);
		Assert.Equal(Color.white, simple.GetComponent<Image>().color);
		Assert.Equal("untoggled", icons[1].GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void MultiImageButtonSwapsItsImagesAndOnlineButtonMovesItsMask()
	{
		// Boot provides the AudioManager whose fx records the ButtonDown one-shot checked below.
		Boot();
		var go = new GameObject("Online");
		go.SetActive(false);
		go.AddComponent<Image>();
		var mask = Child<RectTransform>(go, "Mask");
		// The mask's top offset starts at 5. Pressing raises it to highlightOffsetY 20, and
		// releasing is expected to bring back this starting value.
		mask.offsetMax = new Vector2(0f, 5f);
		var button = go.AddComponent<OnlineButton>();
		button.mask = mask;
		button.highlightOffsetY = 20f;
		Image extra = Child<Image>(go, "Extra");
		var moved = Child<RectTransform>(go, "Label");
		button.otherImagesToSwap = new[] { new MultiImageButton.SwappableImage { image = extra, normalSprite = new Sprite { name = "normal" }, pressedSprite = new Sprite { name = "pressed" } } };
		button.objectsToOffset = new[] { new MultiImageButton.OffsettableObject { obj = moved.gameObject, normalPos = Vector2.zero, pressedPos = new Vector2(0f, -4f) } };
		go.SetActive(true);
		Assert.Equal("normal", extra.sprite.name);

		// A PointerEventData without an EventSystem is enough to call the handlers directly.
		// Pressing swaps in the pressed sprites and moves offset objects to their pressedPos.
		button.OnPointerDown(new PointerEventData(null));
		Assert.Equal("pressed", extra.sprite.name);
		Assert.Equal(-4f, moved.anchoredPosition.y);
		Assert.Equal(20f, mask.offsetMax.y);
		Assert.Equal("ButtonDown", AudioManager.Instance.fx.playedOneShots.Last().name);

		button.OnPointerUp(new PointerEventData(null));
		Assert.Equal("normal", extra.sprite.name);
		Assert.Equal(5f, mask.offsetMax.y);
	}

	[Fact]
	public void ThemedImageShowsTheCurrentTheme()
	{
		Boot();
		// Winter has an entry, so after one step the image changes from plain to snow. Robots has
		// none, and ChangeImage leaves the sprite as it was.
		GameManager.Instance.currentGameTheme = Utils.LevelTheme.Winter;
		var go = new GameObject("Themed");
		go.SetActive(false);
		go.AddComponent<Image>().sprite = new Sprite { name = "plain" };
		var themed = go.AddComponent<ThemedImage>();
		themed.entries = new[] {
			new ThemedImageEntry { theme = Utils.LevelTheme.Dinosaurs, themedSprite = new Sprite { name = "dino" } },
			new ThemedImageEntry { theme = Utils.LevelTheme.Winter, themedSprite = new Sprite { name = "snow" } } };
		go.SetActive(true);
		EngineHost.Step();
		Assert.Equal("snow", go.GetComponent<Image>().sprite.name);
		themed.ChangeImage(Utils.LevelTheme.Robots);
		Assert.Equal("snow", go.GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void DatePickerSetsTheGameDateAndReloadsTheMenu()
	{
		GameManager gm = Boot();
		gm.today = new System.DateTime(2017, 7, 25);
		var go = new GameObject("DatePicker");
		go.SetActive(false);
		var picker = go.AddComponent<DebugToolsDatePicker>();
		picker.day = Spinner(1, 31, 1);
		picker.month = Spinner(1, 12, 1);
		picker.year = Spinner(2015, 2030, 2015);
		go.SetActive(true);
		// After one step the day and month spinners hold the values from gm.today.
		EngineHost.Step();
		Assert.Equal(25, picker.day.Value);
		Assert.Equal(7, picker.month.Value);

		picker.day.Value = 3;
		picker.month.Value = 12;
		// SetDate builds the date from the three spinners, stores it in GameManager.Instance.today
		// and loads the Menu scene, which destroys the picker. The go == null check relies on
		// Unity's overloaded equality, which reports destroyed objects as null.
		picker.SetDate();
		Assert.Equal(new System.DateTime(2017, 12, 3), GameManager.Instance.today);
		Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.True(go == null);

		var again = new GameObject("DatePicker").AddComponent<DebugToolsDatePicker>();
		again.gameObject.SetActive(false);
		again.day = Spinner(1, 31, 1);
		again.month = Spinner(1, 12, 1);
		again.year = Spinner(2015, 2030, 2015);
		// ResetDate works on a picker that was never activated and sets the game date back to
		// DateTime.Today.
		again.ResetDate();
		Assert.Equal(System.DateTime.Today, GameManager.Instance.today);
	}

	static DebugToolsBehaviour DebugPanel(out DebugToolsScrollView cars)
	{
		var panel = new GameObject("DebugTools");
		var tools = panel.AddComponent<DebugToolsBehaviour>();
		var list = new GameObject("Cars");
		// The list stays inactive while itemType and the ContentRow prefab are set, so the scroll
		// view's setup sees them.
		list.SetActive(false);
		list.transform.SetParent(panel.transform);
		list.AddComponent<RectTransform>();
		cars = list.AddComponent<DebugToolsScrollView>();
		cars.itemType = QuameLio.DebugToolsContentItemType.CAR;
		cars.scrollItemPrefab = Resources.Load<GameObject>("DebugTools/ContentRow");
		list.SetActive(true);
		return tools;
	}

	static Button SelectButton(DebugToolsBehaviour tools, bool deselect)
	{
		var go = new GameObject(deselect ? "DeselectAll" : "SelectAll");
		go.SetActive(false);
		go.transform.SetParent(tools.transform);
		var b = go.AddComponent<DebugToolsSelectContentButton>();
		b.itemType = QuameLio.DebugToolsContentItemType.CAR;
		// The field and its ButtonAction enum are private, so reflection writes the enum's value 1
		// before activation. The test uses this object as its deselect-all button.
		if (deselect) typeof(DebugToolsSelectContentButton).GetField("_buttonAction", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.SetValue(b, System.Enum.ToObject(typeof(DebugToolsSelectContentButton).GetNestedType("ButtonAction", System.Reflection.BindingFlags.NonPublic), 1));
		go.SetActive(true);
		return go.GetComponent<Button>();
	}

	static GameObject Row(DebugToolsScrollView list, int id)
	{
		// First throws if no row's Id label shows the id, so the calling test fails at the lookup.
		return list.GetComponentsInChildren<QuameLio.DebugToolsContentButton>().Select(b => b.gameObject).First(r => r.transform.Find("Id").GetComponent<Text>().text == id.ToString());
	}

	[Fact]
	public void DebugContentRowsGrantAndRevokeItems()
	{
		GameManager gm = Boot();
		DebugToolsScrollView cars;
		DebugToolsBehaviour tools = DebugPanel(out cars);
		Button selectAll = SelectButton(tools, false), deselectAll = SelectButton(tools, true);
		var apply = new GameObject("Apply");
		apply.transform.SetParent(tools.transform);
		apply.AddComponent<DebugToolsApplyButton>();
		EngineHost.Step();
		// There is one row per car content. Row 3 shows Tank at 0.4 alpha and row 1 is at full
		// alpha, matching whether the player has each car: clicking adds 3 and removes 1.
		Assert.Equal(gm.resourceManager.carContentArray.Length, cars.transform.childCount);
		Assert.Equal("Tank", Row(cars, 3).transform.Find("Name").GetComponent<Text>().text);
		Assert.Equal(0.4f, Row(cars, 3).GetComponent<Image>().color.a, 3);
		Assert.Equal(1f, Row(cars, 1).GetComponent<Image>().color.a);

		Row(cars, 3).GetComponent<Button>().onClick.Invoke();
		Assert.Contains(3, gm.PlayerData.openCarIds);
		Row(cars, 1).GetComponent<Button>().onClick.Invoke();
		Assert.DoesNotContain(1, gm.PlayerData.openCarIds);

		// Deselect-all empties openCarIds and dims the rows again. Select-all makes the set equal
		// to every content id, compared sorted so order is not checked.
		deselectAll.onClick.Invoke();
		Assert.Empty(gm.PlayerData.openCarIds);
		Assert.Equal(0.4f, Row(cars, 3).GetComponent<Image>().color.a, 3);
		selectAll.onClick.Invoke();
		Assert.Equal(gm.resourceManager.carContentArray.Select(c => c.id).OrderBy(i => i), gm.PlayerData.openCarIds.OrderBy(i => i));
		Assert.Equal(1f, Row(cars, 1).GetComponent<Image>().color.a);

		// Apply loads the Menu scene. After Restart a fresh Boot still lists car 127, showing the
		// selection was saved.
		apply.GetComponent<Button>().onClick.Invoke();
		EngineHost.Step();
		Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Restart();
		Assert.Contains(127, Boot().PlayerData.openCarIds);
	}

	[Fact]
	public void DebugLanguageButtonsSwitchTheLanguage()
	{
		Boot();
		DebugToolsScrollView cars;
		DebugToolsBehaviour tools = DebugPanel(out cars);
		var selector = new GameObject("Languages");
		selector.SetActive(false);
		selector.transform.SetParent(tools.transform);
		selector.AddComponent<DebugToolsLanguageSelector>().buttonTemplate = Object.Instantiate(Resources.Load<GameObject>("DebugTools/LanguageButton"));
		selector.SetActive(true);
		// After two steps there is one label per Languages name, ending with None.
		EngineHost.Step(2);
		Text[] labels = selector.GetComponentsInChildren<Text>();
		Assert.Equal(System.Enum.GetNames(typeof(LocalizationManager.Languages)).Length, labels.Length);
		Assert.Equal("None", labels.Last().text);
		Assert.Contains("Simplified Chinese", labels.Select(l => l.text));

		// Choosing German changes the current language. One step later the car rows' names are
		// shown in German, as the row 2 check shows.
		labels.First(l => l.text == "German").GetComponentInParent<Button>().onClick.Invoke();
		EngineHost.Step();
		Assert.Equal(LocalizationManager.Languages.German, LocalizationManager.Instance.GetCurrentLanguage());
		Assert.Equal("Laster", Row(cars, 2).transform.Find("Name").GetComponent<Text>().text);
	}

	[Fact]
	public void DebugMissionListsMarkMissionsAndPoolProgress()
	{
		GameManager gm = Boot();
		DebugToolsScrollView cars;
		DebugToolsBehaviour tools = DebugPanel(out cars);
		var pool = (Serializer.MissionPool)gm.PlayerData.missionPools[0];
		int first = pool.missions[0].id;
		// The first mission is marked finished before the lists are built, so its row starts at
		// full alpha.
		pool.finishedMissionIds.Add(first);
		// The shared list is switched to missions before the first step, so its rows are looked up
		// by mission id below.
		cars.itemType = QuameLio.DebugToolsContentItemType.MISSION;
		var names = new GameObject("Names");
		names.SetActive(false);
		names.transform.SetParent(tools.transform);
		names.AddComponent<DebugToolsMissionList>().missionNameLabel = Child<Text>(tools.gameObject, "NameTemplate");
		var pools = new GameObject("Pools");
		pools.SetActive(false);
		pools.transform.SetParent(tools.transform);
		pools.AddComponent<DebugToolsMissionPoolList>().template = Resources.Load<GameObject>("DebugTools/NumberSelector").GetComponent<DebugToolsNumberSelector>();
		names.SetActive(true);
		pools.SetActive(true);
		EngineHost.Step();
		Assert.Equal(gm.resourceManager.StadiumMissionCount, names.transform.childCount);
		Assert.Equal(1f, Row(cars, first).GetComponent<Image>().color.a);
		int second = pool.missions[1].id;
		Row(cars, second).GetComponent<Button>().onClick.Invoke();
		Assert.True(gm.PlayerData.HasCompletedMission(second));

		// The first two selectors under the pool list are taken as the progress and hardcore
		// selectors.
		DebugToolsNumberSelector progress = pools.GetComponentsInChildren<DebugToolsNumberSelector>()[0];
		DebugToolsNumberSelector hardcore = pools.GetComponentsInChildren<DebugToolsNumberSelector>()[1];
		// Progress is driven from an empty finished set. One up gives 1 completed and 2 unlocked
		// with the first mission finished; one down returns to none finished and 1 unlocked.
		// OpenAll then finishes every mission, and CloseAll finishes none.
		pool.finishedMissionIds.Clear();
		progress.UpOnClick.Invoke();
		Assert.Equal(1, pool.missionsCompleted);
		Assert.Equal(2, pool.missionsUnlocked);
		Assert.Contains(first, pool.finishedMissionIds);
		progress.DownOnClick.Invoke();
		Assert.Empty(pool.finishedMissionIds);
		Assert.Equal(1, pool.missionsUnlocked);
		progress.OpenAllOnClick.Invoke();
		Assert.Equal(pool.missions.Count, pool.finishedMissionIds.Count);
		progress.CloseAllOnClick.Invoke();
		Assert.Equal(0, progress.Value);
		Assert.Empty(pool.finishedMissionIds);
		// Hardcore up gives 2 unlocked, and CloseAll brings it back to 1, not 0.
		hardcore.UpOnClick.Invoke();
		Assert.Equal(2, pool.hardcoreMissionsUnlocked);
		hardcore.CloseAllOnClick.Invoke();
		Assert.Equal(1, pool.hardcoreMissionsUnlocked);
	}
}
