/*
 * Base for menu screens driven by a parent MenuHandler. Show and Hide fire Animator triggers, and
 * animation events call InTransitionFinished and OutTransitionFinished, which report back to the
 * handler and activate or disable the screen. Once a screen is in, DidEnterMenu raises
 * EnteredMenu, shows popups for newly unlocked items and for pending achievements, daily
 * challenges and gifts, may show the rate prompt, and saves the game. While enabled, a screen
 * listens for in-app purchases and shows a coin popup for each one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Serializer;
using Utils;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(Animator))]
public class MenuScreenBase : MonoBehaviour, IMenuScreen {
	public delegate void EnteredMenuEventHandler();
	public static event EnteredMenuEventHandler EnteredMenu;

	public GameObject firstSelectedButton;

	private MenuHandler _menuHandlerScript;
	protected MenuHandler MenuHandlerScript {
		get {
			// The lookup is lazy, so calls that arrive before Start, such as an animation event,
			// still find the handler among the parents.
			if( _menuHandlerScript == null ) {
				_menuHandlerScript = GetComponentInParent<MenuHandler>();
			}
			return _menuHandlerScript;
		} private set {
			_menuHandlerScript = value;
		}
	}

	protected RectTransform _rectTransform;
	protected Animator _animator;
	protected CanvasGroup _canvasGroup;
	protected GameManager _gman;

	private bool _firstFrame;

	protected virtual void Awake() {
		_animator = GetComponent<Animator>();
		_rectTransform = GetComponent<RectTransform>();
		_canvasGroup = GetComponent<CanvasGroup>();
		_gman = GameManager.Instance;
	}

	// Use this for initialization
	protected virtual void Start () {
		_gman.matchSettings.demoMode = true; // demomode is set to false in MatchManager on Awake. This ensures it's at true when menu mode

		// The MenuHandler will be the parent of this object. The _menuHandlerScript will only be set if it is null - either here or in the getter
		MenuHandlerScript = GetComponentInParent<MenuHandler>();
		if ( MenuHandlerScript == null ) {
			Debug.LogError("MenuHandler was not found. There has to be a MenuHandler component in the Canvas");
		}
	}


	//SET ALL STATICALLY BOUGHT EVENTS HERE (because SO retains disabled listeners)
	protected virtual void OnEnable() {
		// Reset on every enable, so each time the screen reappears the next Update selects
		// firstSelectedButton, not only the first time.
		_firstFrame = true;

		// Paired with the removal in OnDisable; otherwise an inactive screen would stay on the
		// static event and keep opening purchase popups.
		AnalyticsController.IapBought += ShowIapBoughtPopup;
	}

	protected virtual void OnDisable() {
		AnalyticsController.IapBought -= ShowIapBoughtPopup;
	}

	protected virtual void Update() {
		if( _firstFrame ) {
			OnFirstFrame();
			_firstFrame = false;
		}
	}

	protected virtual void OnAppleTVBackButtonClick() {
		TransitionToPreviousScreen();
	}

	protected virtual void OnFirstFrame() {
		EventSystem.current.SetSelectedGameObject(firstSelectedButton);
	}

	// Show needs to be called externally (from MenuHandler)
	public virtual void Show() {
		// The object must be active before its Animator can run the Show trigger; the matching
		// deactivation happens in OutTransitionFinished.
		gameObject.SetActive(true);
		_animator.SetTrigger("Show");
	}

	public virtual void Hide() {
		// The object stays active here and is disabled only when the Hide animation fires
		// OutTransitionFinished.
		_animator.SetTrigger("Hide");
	}

	public virtual void TransitionToNextScreen(Utils.Menus toMenu) {
		MenuHandlerScript.TransitionToNextScreen(toMenu);
	}
	
	public virtual void TransitionToPreviousScreen() {
		MenuHandlerScript.TransitionToPreviousScreen();
	}

	/// <summary>
	/// Sent by animation events. This is the start transition animation that animates the screen in to view.
	/// </summary>
	protected virtual void InTransitionFinished() {
		MenuHandlerScript.ToTransitionFinished();
		// When all screens is in place invoke the event so scripts can do something when the screen is in
		DidEnterMenu();
	}

	/// <summary>
	/// Receiver sent by animation event.
	/// </summary>
	public virtual void OutTransitionFinished() {
		MenuHandlerScript.FromTransitionFinished();
		// Disable all of the menu game object when the screen exit animation is done.
		gameObject.SetActive(false);
	}

	public virtual void WillEnterMenu() {
        
	}

	public virtual void DidEnterMenu() {
		// The event is static, so entering any screen notifies the same listeners.
		if (EnteredMenu != null)
			EnteredMenu();

		// check checks for unlocked items and shows popup at fadein-in
		ShowRewardPopupsFromUnlockConditions(_gman.UnlockItems(ItemType.Car));
		ShowRewardPopupsFromUnlockConditions(_gman.UnlockItems(ItemType.Helmet));
		ShowRewardPopupsFromUnlockConditions(_gman.UnlockItems(ItemType.Level));

		// Pending entries are mixed objects; each is shown according to its runtime type, entries
		// of any other type are skipped, and the list is then cleared so nothing is shown twice.
		foreach (object obj in _gman.PlayerData.pendingAchievementPopups) {
			if (obj is StaticDataObjects.AchievementItem) {
				StaticDataObjects.AchievementItem item = (StaticDataObjects.AchievementItem)obj;
				StaticDataObjects.AchievementCondition cond = StaticDataObjects.GetAchievementConditionForItem(item.type, item.id);
				ShowRewardPopup(item.type, item.id, cond.GetLocalizedDescription());
			}
			else if (obj is DailyChallenge) {
				DailyChallenge challenge = (DailyChallenge)obj;
				ShowDailyChallengeRewardPopup(challenge);
			}
			else if (obj is GiftItem) {
				GiftItem item = (GiftItem)obj;
				ShowGiftPopup(item);
			}
		}
		_gman.PlayerData.pendingAchievementPopups.Clear();


		// The prompt shows once per raised flag, because the flag is cleared and rateUsPopupShown
		// is set right after showing.
		if (_gman.showRateUsPopup) {
			Popup popup = MenuHandlerScript.GetPopup(Popups.RateUs);

			Popup.BtnDelegate yesDelegate = delegate () {
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cargame&hl=en");
				AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Rate Us popup", "Clicked" }, 1);
				popup.Hide();
			};
			Popup.BtnDelegate noDelegate = delegate () {
				popup.Hide();
			};

			string txt = LocalizationManager.Instance.GetString("rate_the_game");
			string acceptTxt = LocalizationManager.Instance.GetString("sure");
			string denyTxt = LocalizationManager.Instance.GetString("no_thanks");

			popup.Init(string.Empty, txt, acceptTxt, denyTxt, string.Empty, null, Vector2.zero, yesDelegate, noDelegate);
			MenuHandlerScript.ShowPopup(popup);
			_gman.showRateUsPopup = false;
			_gman.PlayerData.rateUsPopupShown = true;
			AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Rate Us popup", "Shown" }, 1);
		}

		// Persists the unlock, popup-queue and rate-prompt changes made above.
		_gman.SaveGame();

		_gman.randomMirrorMatchesOn = false;
	}

	public virtual void DidExitMenu() {

	}

	// SPECIAL CASE FOR ACHIEVEMENTS - THESE ARE SHOWN ON ALL MENU SCREENS
	private void ShowRewardPopupsFromUnlockConditions(List<StaticDataObjects.AchievementCondition> unlockedConditions) {
		// Descriptions are flattened to one line by turning newlines into spaces.
		if (unlockedConditions.Count > 0) {
			foreach (StaticDataObjects.AchievementCondition condition in unlockedConditions) {
				string desc = condition.GetLocalizedDescription();
				desc = desc.Replace("\n", " ");
				ShowRewardPopup(condition.itemTypeToBeUnlocked, condition.itemToBeUnlockedID, desc);
			}
		}
	}

	private void ShowRewardPopup(ItemType itemType, int id, string description) {
		Popup popup = MenuHandlerScript.GetPopup(Popups.ItemUnlockedPopup);

		Popup.BtnDelegate okDelegate = delegate () {
			popup.Hide();
		};

		CasinoMenu.Prize casinoPrize = CasinoMenu.Prize.Car;
		string itemName = StaticDataObjects.GetLocalizationKeyForItem(itemType, id);

		// Thumbnail scale by item type: cars 1.5, levels 1, helmets 3. Any other type keeps the
		// car prize and the 1.5 scale.
		Vector2 spriteSize = new Vector2(1.5f, 1.5f);
		if (itemType == ItemType.Car) {
			casinoPrize = CasinoMenu.Prize.Car;
		} else if (itemType == ItemType.Level) {
			casinoPrize = CasinoMenu.Prize.Level;
			spriteSize = Vector2.one;
		} else if (itemType == ItemType.Helmet) {
			casinoPrize = CasinoMenu.Prize.Helmet;
			spriteSize = new Vector2(3f, 3f);
		}

		Sprite sprite = CasinoMenu.GetThumbSprite(casinoPrize, id);

		popup.Init(LocalizationManager.Instance.GetString("you_got"), LocalizationManager.Instance.GetString(itemName), description
			, string.Empty, string.Empty, sprite, spriteSize, okDelegate);
		MenuHandlerScript.ShowPopup(popup);
	}

	private void ShowDailyChallengeRewardPopup(Serializer.DailyChallenge challenge) {
		Popup popup = MenuHandlerScript.GetPopup(Popups.DailyChallengeReward);
		LocalizationManager localiz = LocalizationManager.Instance;
		GameManager gman = GameManager.Instance;

		Popup.BtnDelegate okDelegate = delegate () {

			// Plain collect grants the rewards and animates flying coins for the coin amount times
			// the reward multiplier; for example, 50 coins with multiplier 2 animates 100.
			gman.GiveRewards(challenge.rewards, true);
			AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Daily Challenge", "Reward collected", "Double reward - false" }, 1);

			int coinReward = challenge.CoinRewardAmount() * gman.GetRewardMultiplier();
			gman.PlayFlyingCoins(coinReward, true);

			popup.Hide();
		};

		Popup.BtnDelegate doubleDelegate = delegate () {
			// Double collect credits the multiplied coin amount at once and saves, then opens a
			// rewarded video, passing the base amount and the doubled amount.
			gman.PlayerData.coins += challenge.CoinRewardAmount() * gman.GetRewardMultiplier();
			gman.SaveGame();
			AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Daily Challenge", "Reward collected", "Double reward - true" }, 1);

			GameObject supersonic = GameObject.FindGameObjectWithTag("Supersonic");
			supersonic.GetComponent<SuperSonicHelper>().ShowRewardedVideo(AdRewardType.Coins, "DoubleDailyChallengeReward", challenge.CoinRewardAmount(), challenge.CoinRewardAmount() * 2);
			popup.Hide();
		};

		string desc;
		if (challenge.descriptionReplaceStrings != null) {
			// The replace strings are localization keys themselves and are translated before being
			// formatted into the description.
			desc = localiz.GetFormattedString(challenge.descriptionKey, System.Array.ConvertAll(challenge.descriptionReplaceStrings, localiz.GetString));
		}
		else {
			desc = localiz.GetString(challenge.descriptionKey);
		}
		// Button labels: 50 coins with multiplier 2 shows 100 and 200.
		string txt1 = (challenge.CoinRewardAmount() * gman.GetRewardMultiplier()).ToString();
		string txt2 = (challenge.CoinRewardAmount() * gman.GetRewardMultiplier() * 2).ToString();

		popup.Init(localiz.GetString("daily_challenge_complete"), desc, txt1, txt2, string.Empty, null, Vector2.zero, okDelegate, doubleDelegate);

		// Show centered if no video available
		if (!Supersonic.Agent.isRewardedVideoAvailable()) {
			// Hides the double button and its image, then moves the collect button and its image
			// to x = 0 while keeping their y.
			popup.button2Obj.SetActive(false);
			popup.image2Obj.SetActive(false);

			RectTransform buttonRT = popup.button1Obj.GetComponent<RectTransform>();
			buttonRT.anchoredPosition = new Vector2(0, buttonRT.anchoredPosition.y);

			RectTransform rt = popup.imageObj.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
		}

		MenuHandlerScript.ShowPopup(popup);
	}

	private void ShowIapBoughtPopup(string name, int coinAmount) {
		Popup popup = MenuHandlerScript.GetPopup(Popups.TextWithCoinShowerPopup);

		string iconSpriteName = "prize_iap_4";
		float iapPopupIconScale = 2;

		// Icon by coin amount: 0 or less uses the helmet icon at scale 6, under 1000 uses
		// prize_iap_2, under 10000 uses prize_iap_3, and anything higher uses prize_iap_4; every
		// coin icon uses scale 2. For example, 5000 gives prize_iap_3.
		if (coinAmount <= 0) {
			iconSpriteName = "helmet999Blue";
			iapPopupIconScale = 6;
		} else if (coinAmount < 1000) {
			iconSpriteName = "prize_iap_2";
		} else if (coinAmount < 10000) {
			iconSpriteName = "prize_iap_3";
		}

		Sprite sprite = AssetManager.Instance.GetSprite(iconSpriteName);

		popup.Init(name, string.Empty, string.Empty, string.Empty, string.Empty, sprite, new Vector2(iapPopupIconScale, iapPopupIconScale));
		MenuHandlerScript.ShowPopup(popup, true);
	}

	private void ShowGiftPopup(GiftItem item) {
		Popup popup = MenuHandlerScript.GetPopup(Popups.Gift);
		Sprite sprite = null;
		string itemText = null;

		// Car sprites are named from the car's nameKey plus _blue_built, and level sprites from
		// "level" followed by the level id.
		if (item.type == Mission.RewardType.Car) {
			CarBehavior car = GameManager.Instance.GetCar(item.value);
			string carName = car.nameKey;
			//currently only blue characterized cars are designed
			sprite = AssetManager.Instance.GetSprite(carName + "_blue_built");
			itemText = LocalizationManager.Instance.GetString(car.localizationKey);
		} else if (item.type == Mission.RewardType.Level) {
			Arena level = GameManager.Instance.GetLevel(item.value);
			sprite = AssetManager.Instance.GetSprite("level" + level.id);
			itemText = LocalizationManager.Instance.GetString(level.nameKey);
		} else if (item.type == Mission.RewardType.Helmet) {
			// For helmets, sprite and itemText stay null and the popup opens without them.
			Debug.LogError("Helmet gift not implemented in MenuScreenBase.cs");
		}


		Popup.BtnDelegate selectCancelDelegate = delegate () {
			popup.Hide();
		};

		popup.Init(LocalizationManager.Instance.GetString(item.topic),
				   LocalizationManager.Instance.GetString(item.description),
				   itemText, string.Empty, string.Empty, sprite, Vector2.zero, selectCancelDelegate);
		MenuHandlerScript.ShowPopup(popup, false);
	}
}
