using System;
using System.Linq;
using System.Reflection;
using Serializer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : TestBase
{
	GameObject canvas;

	// The "Menu" scene: a canvas holding the MenuHandler, with the screens below it and an event
	// system beside it. Screens are added with Screen<T>() before Open() starts the canvas.
	MenuHandler MenuScene()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		canvas.AddComponent<RectTransform>();
		canvas.AddComponent<Canvas>();
		return canvas.AddComponent<MenuHandler>();
	}

	// Leaving the scene disables its screens, which drops their static event handlers.
	public override void Dispose()
	{
		if (canvas != null) canvas.SetActive(false);
		base.Dispose();
	}

	T Screen<T>(string name) where T : MenuScreenBase
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(canvas.transform, false);
		return go.AddComponent<T>();
	}

	// Starts the canvas with its first screen and lets that screen animate in.
	void Open(MenuHandler handler, MenuScreenBase first, params MenuScreenBase[] screens)
	{
		handler.firstScreen = first;
		handler.screens = screens;
		canvas.SetActive(true);
		EngineHost.Step();
		InAnimationEnds(first);
	}

	// The in-animation's event, as the screen's clip raises it. Until unlocks are written
	// (GameManager.UnlockItems, the content job), entering a menu stops after EnteredMenu.
	static void InAnimationEnds(MenuScreenBase screen)
	{
		try { screen.SendMessage("InTransitionFinished"); }
		catch (NotImplementedException e) when (e.Message == "Content and achievements") { }
	}

	static GameObject Child(Component parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static Button MenuButton(MenuScreenBase screen, Utils.Menus target, bool back)
	{
		GameObject go = Child(screen, back ? "Back" : "Next");
		var menuButton = go.AddComponent<MenuButton>();
		menuButton.targetMenu = target;
		menuButton.isBackButton = back;
		var button = go.AddComponent<Button>();
		button.onClick.AddPersistentListener(menuButton, "Transition");
		return button;
	}

	Popup[] ShownPopups()
	{
		return canvas.GetComponentsInChildren<Popup>().Where(p => p.gameObject.activeSelf).ToArray();
	}

	static string Label(Text text) { return text.text; }

	[Fact]
	public void MoveBetweenScreens()
	{
		GameManager gm = Boot();
		gm.matchSettings.demoMode = false;
		int entered = 0;
		MenuScreenBase.EnteredMenuEventHandler count = () => entered++;
		MenuScreenBase.EnteredMenu += count;
		try
		{
			MenuHandler handler = MenuScene();
			var main = Screen<MenuScreenBase>("Main");
			var cars = Screen<MenuScreenBase>("CarSelection");
			Button next = MenuButton(main, Utils.Menus.CarSelection, false);
			Button back = MenuButton(cars, Utils.Menus.CarSelection, true);
			main.firstSelectedButton = next.gameObject;
			Open(handler, main, cars, null, null);

			Assert.True(main.gameObject.activeSelf);
			Assert.Equal(new[] { "Show" }, main.GetComponent<Animator>().triggersSet);
			Assert.Same(next.gameObject, EventSystem.current.currentSelectedGameObject);
			Assert.True(gm.matchSettings.demoMode);
			Assert.Equal(1, entered);

			next.onClick.Invoke();
			Assert.Equal("Hide", main.GetComponent<Animator>().triggersSet.Last());
			Assert.True(cars.gameObject.activeSelf);
			Assert.Contains("Show", cars.GetComponent<Animator>().triggersSet);
			main.OutTransitionFinished();
			Assert.False(main.gameObject.activeSelf);
			EngineHost.Step();
			InAnimationEnds(cars);
			Assert.Equal(2, entered);

			back.onClick.Invoke();
			Assert.Equal("Hide", cars.GetComponent<Animator>().triggersSet.Last());
			Assert.True(main.gameObject.activeSelf);
			Assert.Equal("Show", main.GetComponent<Animator>().triggersSet.Last());
		}
		finally
		{
			MenuScreenBase.EnteredMenu -= count;
		}
	}

	[Fact]
	public void TransitionsWaitForTheScreenToBeInAndBackStopsAtTheFirst()
	{
		Boot();
		MenuHandler handler = MenuScene();
		var main = Screen<MenuScreenBase>("Main");
		var cars = Screen<MenuScreenBase>("CarSelection");
		var shop = Screen<MenuScreenBase>("IAPShop");
		Open(handler, main, cars, null, shop);

		handler.TransitionToPreviousScreen();
		Assert.Single(main.GetComponent<Animator>().triggersSet);

		handler.TransitionToNextScreen(Utils.Menus.CarSelection);
		handler.TransitionToNextScreen(Utils.Menus.IAPShop);
		Assert.False(shop.gameObject.activeSelf);

		InAnimationEnds(cars);
		handler.TransitionToNextScreen(Utils.Menus.IAPShop);
		Assert.True(shop.gameObject.activeSelf);
		InAnimationEnds(shop);
		handler.TransitionToPreviousScreen();
		InAnimationEnds(cars);
		handler.TransitionToPreviousScreen();
		Assert.Equal("Show", main.GetComponent<Animator>().triggersSet.Last());
	}

	[Fact]
	public void PurchaseConfirmedPopup()
	{
		Boot();
		MenuHandler handler = MenuScene();
		var main = Screen<MenuScreenBase>("Main");
		Open(handler, main);

		RaiseIapBought("Coin pack", 500);

		Popup popup = Assert.Single(ShownPopups());
		Assert.Equal("Coin pack", popup.titleLabel.text);
		Assert.Equal("prize_iap_2", popup.imageObj.GetComponent<Image>().sprite.name);
		Assert.Equal(new Vector3(2, 2, 1), popup.imageObj.transform.localScale);
		popup.button1Obj.GetComponent<Button>().onClick.Invoke();
		Assert.Empty(ShownPopups());
	}

	// The store raises the event through AnalyticsController.IapItemBought once a purchase is paid.
	static void RaiseIapBought(string name, int coinAmount)
	{
		typeof(AnalyticsController).GetMethod("OnIapBought", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(AnalyticsController.Instance, new object[] { name, coinAmount });
	}

	[Fact]
	public void PurchaseIconByCoinAmountShownOverAnOpenPopup()
	{
		Boot();
		MenuHandler handler = MenuScene();
		Open(handler, Screen<MenuScreenBase>("IAPShop"));
		Popup offer = handler.GetPopup(Utils.Popups.Iap);
		offer.Init("Golden helmet", "", "0.99", "", "", null, Vector2.zero, () => { }, () => offer.Hide());
		handler.ShowPopup(offer, false);

		RaiseIapBought("Golden helmet", 0);
		RaiseIapBought("Big pack", 1000);
		RaiseIapBought("Huge pack", 10000);

		Popup[] shown = ShownPopups();
		Assert.Equal(4, shown.Length);
		Assert.Equal(new[] { "helmet999Blue", "prize_iap_3", "prize_iap_4" }, shown.Skip(1).Select(p => p.imageObj.GetComponent<Image>().sprite.name));
		Assert.Equal(new Vector3(6, 6, 1), shown[1].imageObj.transform.localScale);
	}

	[Fact]
	public void PopupsQueueOneAfterAnother()
	{
		Boot();
		MenuHandler handler = MenuScene();
		Open(handler, Screen<MenuScreenBase>("Main"));
		Popup first = handler.GetPopup(Utils.Popups.Info);
		Popup second = handler.GetPopup(Utils.Popups.Info);
		first.Init("First", "one", "", "", "", null, Vector2.zero, () => first.Hide());
		second.Init("Second", "two", "", "", "", null, Vector2.zero, () => second.Hide());
		handler.ShowPopup(first);
		handler.ShowPopup(second);
		Assert.Equal(new[] { first }, ShownPopups());

		first.button1Obj.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { second }, ShownPopups());
		Assert.Equal("Second", second.titleLabel.text);
		EngineHost.Step();
		Assert.True(first == null);
	}

	[Fact]
	public void PopupButtonsTimerAndTransitions()
	{
		Boot();
		MenuHandler handler = MenuScene();
		var main = Screen<MenuScreenBase>("Main");
		var cars = Screen<MenuScreenBase>("CarSelection");
		Open(handler, main, cars);

		// The second button shows only with an action; the first closes a popup without one.
		int dismissed = 0;
		Popup question = handler.GetPopup(Utils.Popups.SkipMissionPopup);
		question.Init("Skip?", "", "", "", "", null, Vector2.zero, null, () => dismissed++);
		handler.ShowPopup(question);
		Assert.True(question.button2Obj.activeSelf);
		question.button2Obj.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(1, dismissed);
		question.button1Obj.GetComponent<Button>().onClick.Invoke();
		Assert.Empty(ShownPopups());

		// A timed popup hides itself once shown; one asked for while a screen moves in waits for it.
		handler.TransitionToNextScreen(Utils.Menus.CarSelection);
		Popup note = handler.GetPopup(Utils.Popups.NotifyPopup);
		note.Init("Snap!", "Saved", "", "", "", null, Vector2.zero, null, null, 1.5f);
		handler.ShowPopup(note);
		Assert.Empty(ShownPopups());
		InAnimationEnds(cars);
		Assert.Equal(new[] { note }, ShownPopups());
		EngineHost.StepSeconds(1.6f);
		Assert.Empty(ShownPopups());
	}
}
