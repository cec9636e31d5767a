/*
 * Builds the shop's horizontal row of cards each time the menu is enabled, and destroys them again
 * when it is disabled. OnEnable creates the cards through MakeButton. MakeButton instantiates a
 * prefab, wires its click to OnButtonClick with a fixed ID, parents it under scrollViewContent and
 * bumps buttonCount, and that count then sizes the scroll content. OnButtonClick throttles clicks
 * and sends each ID to a store purchase, the Facebook like reward, a rewarded video, the golden
 * helmet popup or the offer wall. While the holiday sale is active, the pack cards use the festive
 * prefab and DidEnterMenu animates the row toward them through ScrollToRelativePos.
 */
using System.Linq;
using Serializer;
using SharedStructures;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

public class IAPShopMenu : MenuScreenBase
{
    // Buy coin button
    public RectTransform scrollViewContent;

    // Location to instantiate thumbnail
    public GameObject IapCardPrefab;
    /// <summary>
    /// Used instead of IapCardPrefab for the six coin pack cards while the holiday sale is active.
    /// </summary>
    public GameObject IapCardPrefabChristmas;
    /// <summary>
    /// OnEnable assigns this when the like reward is still unclaimed, so LikeOnFBClicked can hide
    /// that card after paying out.
    /// </summary>
    public GameObject FacebookButton;
    /// <summary>
    /// OnEnable assigns this while helmet id 999 is not owned; the popup's dismiss action hides it
    /// once the player owns that helmet.
    /// </summary>
    public GameObject GoldenHelmetButton;

    /// <summary>
    /// Time.time of the last click that passed the cooldown; clicks that are dropped do not update
    /// it.
    /// </summary>
    private float _lastButtonClickTime = 0;
    /// <summary>
    /// Seconds that must pass, strictly more, between accepted clicks.
    /// </summary>
    private float _buttonCooldown = 1f;
    /// <summary>
    /// Counts the cards made since the last OnEnable; MakeButton increments it and OnEnable uses it
    /// to size the scroll content.
    /// </summary>
    private int buttonCount;
    /// <summary>
    /// Counts the cards placed before the first festive pack card; DidEnterMenu turns it into a
    /// scroll target.
    /// </summary>
    private int btnCountBeforeFestiveButtons;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Menu", "Enter", "IAPShop" });
        // Reset before any MakeButton call because the content width below must count only the
        // cards made in this pass.
        buttonCount = 0;
        var l_gameManager = GameManager.Instance;


        var hasInternet = l_gameManager.HasInternetConnection();

        Debug.Log("Has internet? : " + hasInternet);
        // The ad card is clickable only when a rewarded video is ready and the device is online;
        // otherwise MakeButton still shows it, but disabled.
        bool l_adAvailable = Supersonic.Agent.isRewardedVideoAvailable() && hasInternet;




        // initialize the watch ad button
        MakeButton(l_adAvailable, 8, (RewardValues.AD_REWARD * l_gameManager.GetRewardMultiplier()).ToString(), 
            LocalizationManager.Instance.GetString("watch_ad"), AssetManager.Instance.GetSprite("watch_ad"), IapCardPrefab, true);

        // add the fb like button if the reward has yet to be payed.
        if (l_gameManager.PlayerData.fbLikeRewardReclaimed == false)
        {
            // The card can be pressed only when online, and it exists only until the like reward
            // has been claimed.
            FacebookButton = MakeButton(hasInternet, 7, Utils.GlobalConstants.FBLikeRewardAmount.ToString(), 
                LocalizationManager.Instance.GetString("like"), AssetManager.Instance.GetSprite("like_us_fb"), IapCardPrefab, true);
        }




        // Is the store up and running?
        var IAPStoreIsInitialized = l_gameManager.IAPManager.IsInitialized();

        // The golden helmet card is offered only while helmet id 999 is not among the player's
        // open helmets, and it is clickable only once the IAP store is initialized. It shows the
        // helmet name and price, has no coin icon, and draws its picture at scale 4.
        if (l_gameManager.PlayerData.openHelmetIds.Contains(999) == false)
        {
            GoldenHelmetButton = MakeButton(IAPStoreIsInitialized, 10, LocalizationManager.Instance.GetString(StaticDataObjects.GetLocalizationKeyForItem(Utils.ItemType.Helmet, 999)),
        DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_golden_helmet"), AssetManager.Instance.GetSprite("helmet999Blue"), IapCardPrefab, false, new Vector2(4f, 4f));

        }

        // Both branches build the same six packs with IDs 1 to 6. The holiday branch swaps in the
        // festive prefab and passes each pack's current coin amount as the special amount, while
        // the description keeps the default amount.
        var isHolidayPricing = DriveAheadStoreAssets.IsChristmasHolidaySaleActive();

        if (!isHolidayPricing)
        {
            // warm up pack
            MakeButton(IAPStoreIsInitialized, 1, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.WARM_UP_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_warm_up_pack"), AssetManager.Instance.GetSprite("prize_1"), IapCardPrefab, true);

            // jump start pack
            MakeButton(IAPStoreIsInitialized, 2, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.JUMP_START_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_jump_start_pack"), AssetManager.Instance.GetSprite("prize_2"), IapCardPrefab, true);
            // flying start pack
            MakeButton(IAPStoreIsInitialized, 3, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.FLYING_START_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_flying_start_pack"), AssetManager.Instance.GetSprite("prize_3"), IapCardPrefab, true);

            // super special pack
            MakeButton(IAPStoreIsInitialized, 4, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.SUPER_SPECIAL_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_super_special_pack"), AssetManager.Instance.GetSprite("prize_4"), IapCardPrefab, true);

            // nitrous pack
            MakeButton(IAPStoreIsInitialized, 5, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.NITROUS_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_nitrous_pack"), AssetManager.Instance.GetSprite("prize_iap_4"), IapCardPrefab, true);

            // turbocharger pack
            MakeButton(IAPStoreIsInitialized, 6, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.TURBOCHARGER_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_turbocharger_pack"), AssetManager.Instance.GetSprite("prize_6"), IapCardPrefab, true);
        }
        else
        {
            // Captured before any festive card is added, so it counts only the ad card plus the
            // Facebook and golden helmet cards when they were shown.
            btnCountBeforeFestiveButtons = buttonCount;

            // warm up pack
            MakeButton(IAPStoreIsInitialized, 1, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.WARM_UP_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_warm_up_pack"), AssetManager.Instance.GetSprite("prize_1"), IapCardPrefabChristmas, true,
                                                default(Vector2), DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.WARM_UP_PACK));

            // jump start pack
            MakeButton(IAPStoreIsInitialized, 2, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.JUMP_START_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_jump_start_pack"), AssetManager.Instance.GetSprite("prize_2"), IapCardPrefabChristmas, true,
                                                default(Vector2), DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.JUMP_START_PACK));
            // flying start pack
            MakeButton(IAPStoreIsInitialized, 3, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.FLYING_START_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_flying_start_pack"), AssetManager.Instance.GetSprite("prize_3"), IapCardPrefabChristmas, true,
                                                default(Vector2), DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.FLYING_START_PACK));

            // super special pack
            MakeButton(IAPStoreIsInitialized, 4, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.SUPER_SPECIAL_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_super_special_pack"), AssetManager.Instance.GetSprite("prize_4"), IapCardPrefabChristmas, true,
                                                default(Vector2), DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.SUPER_SPECIAL_PACK));

            // nitrous pack
            MakeButton(IAPStoreIsInitialized, 5, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.NITROUS_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_nitrous_pack"), AssetManager.Instance.GetSprite("prize_iap_4"), IapCardPrefabChristmas, true,
                                                default(Vector2), DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.NITROUS_PACK));

            // turbocharger pack
            MakeButton(IAPStoreIsInitialized, 6, DriveAheadStoreAssets.GetDefaultCoinAmoutForPack(DriveAheadStoreAssets.TURBOCHARGER_PACK).ToString(),
                                                DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_turbocharger_pack"), AssetManager.Instance.GetSprite("prize_6"), IapCardPrefabChristmas, true,
                                                default(Vector2), DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.TURBOCHARGER_PACK));
        }
        // Adjust ScrollView content to the correct size.
        var l_horizontalLayout = scrollViewContent.GetComponent<HorizontalLayoutGroup>();
        // Content width is the left and right padding, plus one spacing between each pair of
        // neighbouring cards, plus the width of every card. For example, 9 cards 200 wide with
        // padding 20 + 20 and spacing 10 give 40 + 80 + 1800 = 1920.
        float l_paddingSize = l_horizontalLayout.padding.left + l_horizontalLayout.padding.right + (l_horizontalLayout.spacing * (buttonCount - 1));
        float l_sizeOfScrollView = (buttonCount * IapCardPrefab.GetComponent<RectTransform>().sizeDelta.x) + l_paddingSize;

        var scrollRect = scrollViewContent.GetComponent<RectTransform>();
        // The height stays fixed at 195 while the width follows the card count; the content is
        // then scaled by 1.1 on x and y.
        scrollRect.sizeDelta = new Vector2(l_sizeOfScrollView, 195);
        scrollRect.localScale = new Vector3(1.1f, 1.1f, 1f);

        // Resets the ScrollRect on the content's parent to its far left, so every visit starts at
        // the first card.
        scrollViewContent.transform.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Destroy all existing UI
        var l_childArray = new Transform[scrollViewContent.childCount];

        // Children are gathered into an array before any Destroy call, so the destroy loop walks a
        // fixed list. OnEnable builds a fresh set of cards each time, and clearing them here keeps
        // repeated visits from stacking duplicates.
        for (var l_i = 0; l_i < scrollViewContent.childCount; l_i++)
        {
            l_childArray[l_i] = scrollViewContent.GetChild(l_i);
        }

        for (var l_i = 0; l_i < l_childArray.Length; l_i++)
        {
            Destroy(l_childArray[l_i].gameObject);
        }
    }



    /// <summary>
    /// Reached through OnButtonClick for ID 8; it asks the SuperSonicHelper found by the
    /// "Supersonic" tag to show a coin video under the "IAP Menu" placement.
    /// </summary>
    public void WatchAddClicked()
    {
        var supersonicObject = GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>();

        // The video pays AD_REWARD times the reward multiplier, as the card shows.
        supersonicObject.ShowRewardedVideo(Utils.AdRewardType.Coins, "IAP Menu", RewardValues.AD_REWARD, 0);
    }

    /// <summary>
    /// Opens the Facebook page on every call: through the app when its Android package is
    /// installed, and through the browser otherwise. The coin reward below is paid only once.
    /// </summary>
    public void LikeOnFBClicked()
    {
        if (Utils.AndroidSpecific.IsAndroidPackageInstalled("com.facebook.katana"))
        {
            // fb app is installed, attempt to launch it
            Application.OpenURL("fb://profile/000000000000000");
        }
        else
        {
            Application.OpenURL("http://www.facebook.com/ExampleGamePage");
        }

        var l_GameManager = GameManager.Instance;

        // This guard comes after the page is opened, so repeat calls still open it but cannot pay
        // the reward twice.
        if (l_GameManager.PlayerData.fbLikeRewardReclaimed == true) return;
        l_GameManager.PlayerData.fbLikeRewardReclaimed = true;
        l_GameManager.PlayerData.coins += Utils.GlobalConstants.FBLikeRewardAmount;


        // Saved right after both the flag and the coin total change, so the claim and the payout
        // persist together before the animation and analytics run.
        l_GameManager.SaveGame();

        l_GameManager.PlayFlyingCoins(Utils.GlobalConstants.FBLikeRewardAmount, showCoins: true);

        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Social", "LikeOnFacebookClicked" });

        // hide the fb button
        FacebookButton.SetActive(false);


        // track af event
        var firebaseEvent = new Dictionary<string, string>();

        // The AppsFlyer event reports the like with fixed USD revenue, quantity and content type
        // strings.
        firebaseEvent.Add("af_currency", "USD");
        firebaseEvent.Add("af_revenue", "0.01");
        firebaseEvent.Add("af_quantity", "1");
        firebaseEvent.Add("af_content_type", "facebook_like");

        AppsFlyer.trackRichEvent("af_facebook_like", firebaseEvent);
        Debug.Log("Facebook like complete.");
    }


    /// <summary>
    /// Sends a card click by its ID. IDs 1 to 6 and 9 log a purchase event and start a store
    /// purchase, 10 opens the golden helmet popup, 11 opens the offer wall, and 7 and 8 run the
    /// Facebook and video handlers; any other ID does nothing.
    /// </summary>
    public void OnButtonClick(int buttonID)
    {
        // buttonID 1-6 iap coins
        // buttonID 7 fb like
        // buttonID 8 watch vid
        
        var l_time = Time.time;

        // Example: a click at Time.time 5.0 is accepted and stored. One at 5.6 differs by 0.6,
        // which is not more than 1, so it is dropped without moving the timer, and one at 6.1
        // passes. Because the timer starts at 0, clicks in the first second of play are dropped
        // too.
        if (l_time - _lastButtonClickTime > _buttonCooldown)
        {
            UnityEngine.Debug.Log("Clicked " + buttonID);

            _lastButtonClickTime = l_time;

            switch (buttonID)
            {
                case 1:
                    // Packs 1 to 6 report the pack's current coin amount as the event value, the
                    // same amount the holiday cards show as their special amount.
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.WARM_UP_PACK.Name }, DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.WARM_UP_PACK));
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.WARM_UP_PACK.ItemId);
                    break;

                case 2:
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.JUMP_START_PACK.Name }, DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.JUMP_START_PACK));
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.JUMP_START_PACK.ItemId);
                    break;

                case 3:
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.FLYING_START_PACK.Name }, DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.FLYING_START_PACK));
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.FLYING_START_PACK.ItemId);
                    break;

                case 4:
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.SUPER_SPECIAL_PACK.Name }, DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.SUPER_SPECIAL_PACK));
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.SUPER_SPECIAL_PACK.ItemId);
                    break;

                case 5:
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.NITROUS_PACK.Name }, DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.NITROUS_PACK));
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.NITROUS_PACK.ItemId);
                    break;

                case 6:
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.TURBOCHARGER_PACK.Name }, DriveAheadStoreAssets.GetCurrentCoinAmoutForPack(DriveAheadStoreAssets.TURBOCHARGER_PACK));
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.TURBOCHARGER_PACK.ItemId);
                    break;

                case 9:
                    // Unlike packs 1 to 6, this one reports the pack's CurrencyAmount field as the
                    // event value.
                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Purchase", "Buy Button Clicked", DriveAheadStoreAssets.SUPER_SPECIAL_SALE_PACK.Name }, DriveAheadStoreAssets.SUPER_SPECIAL_SALE_PACK.CurrencyAmount);
                    GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.SUPER_SPECIAL_SALE_PACK.ItemId);
                    break;
                case 10:

                    // The popup is configured anew on each press, and the buy and dismiss actions
                    // below close over this popup instance.
                    var popup = MenuHandlerScript.GetPopup(Utils.Popups.Iap);

                    Popup.BtnDelegate l_dismissAction = () =>
                    {
                        // dismissed
                        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Golden Helmet Popup", "Dismissed" });

                        // The card is hidden only when the helmet is now owned, so a dismissal
                        // after a finished purchase removes it while a plain dismissal leaves it.
                        if (GameManager.Instance.PlayerData.openHelmetIds.Contains(999))
                        {
                            GoldenHelmetButton.SetActive(false);
                        }

                        popup.Hide();
                    };


                    // Buying starts the store purchase but does not hide the popup; the card is
                    // removed in the dismiss action once ownership shows up.
                    Popup.BtnDelegate l_buyAction = () =>
                    {
                        // buy clicked
                        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Golden Helmet Popup", "Buy Button Clicked", DriveAheadStoreAssets.GOLDEN_HELMET.Name });

                        GameManager.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.GOLDEN_HELMET.ItemId);
                    };

                    var l_iapScale = new Vector2(4f, 4f);
                    var l_buyText = DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_golden_helmet");

                    popup.Init(LocalizationManager.Instance.GetString(StaticDataObjects.GetLocalizationKeyForItem(Utils.ItemType.Helmet, 999)),
                                LocalizationManager.Instance.GetString("golden_helmet_description"), l_buyText, string.Empty, string.Empty,
                                AssetManager.Instance.GetSprite("helmet999Blue"), l_iapScale, buyAction : l_buyAction, dismissAction : l_dismissAction);

                    AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Golden Helmet Popup", "Shown" });
                    MenuHandlerScript.ShowPopup(popup, false);


                    break;

                case 11:

                    // Uses the same tag lookup of SuperSonicHelper as WatchAddClicked.
                    var supersonicObject = GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>();

                    supersonicObject.ShowOfferWall();
                    
                    
                    break;

                case 7:
                    // facebook button
                    LikeOnFBClicked();
                    
                    break;

                case 8:
                    // watch ad button
                    WatchAddClicked();
                    break;

                default:
                    break;
            }
        }

        
        
    }

    #region Helpers
    /// <summary>
    /// Make a btn which by default has the size of 1.
    /// </summary>
    /// <param name="buttonPrefab">Prefab to instantiate from.</param>
    private GameObject MakeButton(bool interactable, int buttonID, string description, string btnText, Sprite iapPicture, GameObject buttonPrefab, bool showCoin, Vector2 iapPictureScale = default(Vector2), int specialCoinAmount = -1)
    {
        // A zero vector means no scale was given and becomes 1.3 on both axes, so an explicit (0,
        // 0) is treated the same way.
        if (iapPictureScale.Equals(default(Vector2))) iapPictureScale = new Vector2(1.3f, 1.3f);
        // Spawn the gameobject and set position inside scrollview content.
        var l_btnGO = Instantiate(buttonPrefab);

        // Configure the btn
        var l_btn = l_btnGO.GetComponent<IAPCard>();
        // Cards that can't be used still appear, with the button disabled and its image color set
        // to white.
        if (!interactable)
        {
            l_btn.GetButton().interactable = false;
            l_btn.GetButton().GetComponent<Image>().color = Color.white;
        }

        l_btn.SetCoinAmount(description, showCoin);
        // The lambda captures buttonID, so each card reports its own ID to OnButtonClick.
        l_btn.GetButton().onClick.AddListener(() => OnButtonClick(buttonID));
        l_btn.SetButtonText(btnText);

        l_btn.SetPicture(iapPicture, iapPictureScale);
        l_btn.ToggleCoinImage(showCoin);

        // -1 means no special amount; the holiday pack cards pass the pack's current coin amount
        // here.
        if (specialCoinAmount != -1) 
        {
            l_btn.SetSpecialCoinAmount(specialCoinAmount);
        }

        // Passing false for worldPositionStays keeps the prefab's local values so the
        // HorizontalLayoutGroup can place the card. The count then feeds the content width in
        // OnEnable.
        l_btnGO.GetComponent<RectTransform>().SetParent(scrollViewContent, false);
        buttonCount++;

        // Returned so OnEnable can keep the Facebook and golden helmet cards and hide them later.
        return l_btnGO;
    }
    #endregion

    public override void DidEnterMenu()
    {
        base.DidEnterMenu();
        if (DriveAheadStoreAssets.IsChristmasHolidaySaleActive())
        {
            // The target advances 0.15 per card before the festive ones. With the ad, Facebook and
            // golden helmet cards shown, (3 - 1) * 0.15 = 0.3; with only the ad card it is 0. The
            // value comes from the latest OnEnable.
            StartCoroutine(ScrollToRelativePos((btnCountBeforeFestiveButtons - 1) * 0.15f));
        }
    }

    /// <summary>
    /// Slides the normalized scroll position toward pos by 0.015 per frame, in whichever direction
    /// pos lies, and stops on reaching or passing it. Going from 0 to 0.3 takes about 20 frames.
    /// </summary>
    private IEnumerator ScrollToRelativePos(float pos)
    {
        // Targets outside the normalized range 0 to 1 are ignored.
        if (pos < 0 || pos > 1) yield break;
        yield return null;

        ScrollRect scroller = scrollViewContent.parent.GetComponent<ScrollRect>();
        var step = 0.015f;

        if (scroller.horizontalNormalizedPosition > pos)
        {
            step = -0.015f;
        }

        // -1 marks that no step has been taken yet, so the drag check below is skipped on the
        // first pass.
        float previousPos = -1f;


        while (true)
        {
            // If the position differs from the value written last frame, something else moved it,
            // and the animation stops rather than fight it.
            if ((previousPos != -1f) && (previousPos != scroller.horizontalNormalizedPosition)) // User started dragging the scroll view;
            {
                yield break;
            }

            scroller.horizontalNormalizedPosition += step;
            previousPos = scroller.horizontalNormalizedPosition;

            if (step > 0 && scroller.horizontalNormalizedPosition >= pos)
            {
                yield break;
            }

            if (step < 0 && scroller.horizontalNormalizedPosition <= pos)
            {
                yield break;
            }

            yield return null;
        }
    }
}
