/*
 * Runs the casino slot machine screen, where the player stakes coins to win locked cars, levels
 * and helmets, cash or free spins. A start click checks the win chance and the coin balance,
 * deducts the bet and calls Lottery. Lottery decides the outcome at once through GiveRandomPrize,
 * which also credits any cash, then fills the reels and starts the RunSlots coroutine. RunSlots
 * only animates the decided row and reports it. _bet, _cashAmount and _isSlotAnimRunning are
 * shared by these steps, and the buttons stay disabled from the start of Lottery until RunSlots
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CasinoMenu : MenuScreenBase
{
    // # constants

    private const bool DISABLE_IAP_MENU = false;

    // # enums
    public enum Prize
    {
        FakeVictory = -5,
        FreeSpin = -3,
        CashPrize = -2,
        NoWin = -1,
        Car = 0,
        Level = 1,
        Helmet = 2,
    }

    // # classes
    public class SlotEntry
    {
        public Prize prizeType;
        public int id;

        public SlotEntry(Prize prizeType, int id)
        {
            this.prizeType = prizeType;
            this.id = id;
        }
    }

    // # public variables
    public Text betText;
    public Text chanceText;

    public Text carsTotalText;
    public Text levelsTotalText;
    public Text helmetsTotalText;
    public Text coinsTotalText;

    public Text betButtonText;
    public Text startButtonText;

    public float slotAnimDelay = 0.25f;

    public Button backButton;
    public Button iapShopButton;
    public Button betButton;
    public Button startButton;

    public Animator betButtonAnim;
    public Animator startButtonAnim;
    public Animator infoScreenAnim;
    public Animator slot1Anim;
    public Animator slot2Anim;
    public Animator slot3Anim;
    public Animator ledRibbonAnimLeft;
    public Animator ledRibbonAnimRight;

    // # private variables
    private int _bet = 100;

    private int _isPressedParam;
    private int _showBetScreenParam;
    private int _runSlotParam;
    private int _animateLedsParam;
    private float _betPitch = 1f;
    private bool _isSlotAnimRunning = false;
    private bool _backButtonEnabled = true;
    private Sprite chestSprite;
    private Sprite freeSpinSprite;
    private float chanceToWin;
    public AudioSource _buttonSound;

    /// <summary>
    /// Written by GiveRandomPrize when a cash prize is drawn, and read later by RunSlots for the
    /// win popup and the flying coins. The coins are already added to the balance by then.
    /// </summary>
    private int _cashAmount = 0;

    // # dummy variables
    public float DUMMY_CHANCE;
    public bool DUMMY_USE_DUMMY_CHANCE;
    public bool DUMMY_USE_DUMMY_PRIZE;
    public bool DUMMY_USE_DUMMY_CASH_PRIZE;

    // #private shit
    LocalizationManager _lman;

    protected override void Awake()
    {
        base.Awake();

        // The Animator parameter names are hashed once here so the many SetBool and SetTrigger
        // calls later can use the ints.
        _isPressedParam = Animator.StringToHash("isPressed");
        _showBetScreenParam = Animator.StringToHash("showBetScreen");
        _runSlotParam = Animator.StringToHash("runSlot");
        _animateLedsParam = Animator.StringToHash("animate");
        _buttonSound = GetComponent<AudioSource>();
        chestSprite = AssetManager.Instance.GetSprite("machine_chest");
        freeSpinSprite = AssetManager.Instance.GetSprite("free_spin");

        // # set chance text
        chanceText.text = (WhatIsChanceToWin() * 100f).ToString("0.0") + "%";
    }

    protected override void Start()
    {
        base.Start();
        _lman = LocalizationManager.Instance;
        // _lman is only assigned here, so DidEnterMenu and the other text updates rely on Start
        // having run first.
        betText.font = _lman.GetCurrentFontFamily();
        // Routes the bet button's own AudioSource into the first mixer group that matches "FX", so
        // it is treated like the other sound effects.
        _buttonSound.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("FX")[0];
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Refreshes the won/total counters every time the menu object becomes active.
        UpdateInfoScreen();
    }

    public override void DidEnterMenu()
    {
        base.DidEnterMenu();
        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Menu", "Enter", "Casino" }, 0f);
        AnalyticsController.FlurryEvent("ENTERED_CASINO");
        betText.text = _lman.GetString("bet") + "\n" + _bet.ToString();
    }

    public override void TransitionToPreviousScreen()
    {
        // _backButtonEnabled is cleared by SetCasinoButtonsInteractable during a spin, so the back
        // navigation is blocked even when it does not come from backButton.
        if (_backButtonEnabled == true)
            base.TransitionToPreviousScreen();
    }

    public void OnStartButtonDown()
    {
        if (startButton.IsInteractable())
        {
            AudioManager.Instance.FXPlayOneShot("ButtonDown");
            startButtonAnim.SetBool(_isPressedParam, true);
        }
    }

    public void OnStartButtonUp()
    {
        if (startButton.IsInteractable())
        {
            AudioManager.Instance.FXPlayOneShot("ButtonUp");
            startButtonAnim.SetBool(_isPressedParam, false);
        }
    }

    public void OnStartButtonClick()
    {
        if (_isSlotAnimRunning == false)
        {
                // The win chance is checked before the cost. With nothing left to win, the player
                // gets the zero-chance popup and is never charged.
                switch (WhatIsChanceToWin() > 0)
                {
                   case true:
                        switch (CheckCost())
                        {
                            case true:

                            AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Slot machine", "Played", "Bet" }, _bet);
                            AnalyticsController.FlurryEvent("SLOT_MACHINE_PLAYED_WITH_BET", new Dictionary<string, string> { { "bet", _bet.ToString() } });
                            // The bet is taken before Lottery runs. A free spin later calls
                            // Lottery directly, so it goes through this path and no second bet is
                            // deducted.
                            GameManager.Instance.PlayerData.coins -= _bet;
                            GameManager.Instance.PlayFlyingCoins(-_bet);
                            AudioManager.Instance.FXPlayOneShot("button_press");
                            ledRibbonAnimLeft.SetBool(_animateLedsParam, true);
                            ledRibbonAnimRight.SetBool(_animateLedsParam, true);
                            Lottery();
                            break;

                            case false:

                            CasinoMenuPopUps(Utils.Popups.NoCoins);
                            break;
                        }
                   break;

                   case false:

                   CasinoMenuPopUps(Utils.Popups.ZeroWinChance);
                   break;
                }

            }
            
        }
    

    public void OnBetButtonDown()
    {
        if (betButton.IsInteractable())
        {
            AudioManager.Instance.FXPlayOneShot("ButtonDown");
            betButtonAnim.SetBool(_isPressedParam, true);
        }
    }

    public void OnBetButtonUp()
    {
        if (betButton.IsInteractable())
        {
            AudioManager.Instance.FXPlayOneShot("ButtonUp");
            betButtonAnim.SetBool(_isPressedParam, false);
        }
    }

    public void OnBetButtonClick()
    {
        // Cycles the bet 100 → 200 → 300 → 400 → 500 → 100.
        _bet += 100;
        if (_bet > 500)
        {
            _bet = 100;
        }
        betText.text = _lman.GetString("bet") + "\n" + _bet.ToString();
        // The pitch rises with the bet, from 1.1 at 100 up to 1.5 at 500.
        _buttonSound.pitch = 1f + _bet / 1000f;
        _buttonSound.PlayOneShot(AudioManager.Instance.GetAudioClip("button_press"));
        infoScreenAnim.SetTrigger(_showBetScreenParam);
        // The chance is recomputed because it depends on the bet.
        chanceText.text = (WhatIsChanceToWin() * 100f).ToString("0.0") + "%";
    }


    public void IapButtonOnClick()
    {
        MenuHandlerScript.TransitionToNextScreen(Utils.Menus.IAPShop);

    }

    // # private functions

    private void UpdateInfoScreen()
    {
        // Each counter shows items won here over items winnable here, with starter items removed
        // from both sides. For example, 12 unlocked, 20 unlockable and 5 starter cars display as
        // "7/15".
        carsTotalText.text = (_gman.GetUnlockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount) + "/" + (_gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount);
        levelsTotalText.text = (_gman.GetUnlockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount) + "/" + (_gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount);
        helmetsTotalText.text = (_gman.GetUnlockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount) + "/" + (_gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount);
    }

    /// <summary>
    /// Besides the four buttons, this toggles the flag that TransitionToPreviousScreen checks, so a
    /// running spin cannot be left.
    /// </summary>
    private void SetCasinoButtonsInteractable(bool isInteractable)
    {
        backButton.interactable = isInteractable;
        _backButtonEnabled = isInteractable;

        betButton.interactable = isInteractable;

        iapShopButton.interactable = isInteractable;

        startButton.interactable = isInteractable;
    }

    public void CasinoMenuPopUps(Utils.Popups popup)
    {
        //The popup that tells the user they don't have enough coins
        if (popup == Utils.Popups.NoCoins)
        {
            // The no-coins popup offers two actions: close it, or go to the IAP shop and then hide
            // it.
            Popup popUp = MenuHandlerScript.GetPopup(Utils.Popups.NoCoins);
            Popup.BtnDelegate cancel = () =>
            {
                popUp.Hide();
            };

            Popup.BtnDelegate iap_to_store = () =>
            {
                MenuHandlerScript.TransitionToNextScreen(Utils.Menus.IAPShop);
                popUp.Hide();
            };

            popUp.Init(_lman.GetString("whoops"), _lman.GetString("not_enough_coins"), string.Empty, string.Empty
                       , string.Empty, null, new Vector2(0, 0), cancel, iap_to_store);

            MenuHandlerScript.ShowPopup(popUp);
        }

        //The popup that tells the user the chance of winning is at zero percent
        else if (popup == Utils.Popups.ZeroWinChance)
        {
            // The zero-chance popup has only a close action and no second button.
            Popup popUp = MenuHandlerScript.GetPopup(Utils.Popups.ZeroWinChance);
            Popup.BtnDelegate back = () =>
            {
                popUp.Hide();
            };
            popUp.Init(_lman.GetString("wow"), _lman.GetString("zero_win_chance"), string.Empty, string.Empty
                              , string.Empty, null, new Vector2(0, 0), back, null);

            MenuHandlerScript.ShowPopup(popUp);

        }
    }

    private void ShowWinPopUp(string prizeName, Sprite image, Vector2 imageScale)
    {
        Debug.Log("prize name " + prizeName);

        Popup popUp = MenuHandlerScript.GetPopup(Utils.Popups.WinPopup);
        // No button callbacks are passed, so the win popup only shows the prize name and image.
        popUp.Init(_lman.GetString("you_got"), prizeName, string.Empty, string.Empty
                   , string.Empty, image, imageScale, null, null, 1.5f);

        MenuHandlerScript.ShowPopup(popUp);
    }

    private bool CheckCost()
    {
        // Equal coins are enough, so a balance of exactly the bet can play.
        return _bet <= GameManager.Instance.PlayerData.coins;


    }

    /// <summary>
    /// Computes r = locked / total over slot-machine items, with starter items left out of the
    /// total. It then applies a power that gets weaker as the bet grows: r², r^1.5, r, √r, then
    /// r^0.33333. A floor of 1% per 100 bet comes last. With 10 locked of 40, r = 0.25, giving
    /// 6.25%, 12.5%, 25%, 50% and about 63% for bets 100 to 500.
    /// </summary>
    private float WhatIsChanceToWin()
    {
        int totalAmountOfItems = (_gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount) + (_gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount) + (_gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount);

        int lockedItems = _gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count + _gman.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count + _gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count;
        Debug.Log("players cars" + (_gman.PlayerData.openCarIds.Count - _gman.starterCarCount));
        Debug.Log("players levels" + (_gman.PlayerData.openLevelIds.Count - _gman.starterLevelCount));
        Debug.Log("players helmets" + (_gman.PlayerData.openHelmetIds.Count - _gman.starterHelmetCount));
        Debug.Log("total amount" + totalAmountOfItems);
        Debug.Log("locked items" + lockedItems);

        float chanceToWin = 1.0f;

        // With no locked items, the chance is 0. OnStartButtonClick then refuses to play, and
        // GiveRandomPrize never reaches the item branch.
        if (lockedItems <= 0)
        {
            return 0.0f;
        }

        switch (_bet)
        {
            case 100:
                chanceToWin = Mathf.Pow(lockedItems / (float)totalAmountOfItems, 2.0f);
                // The clamp sets a floor when few items remain. For example, 1 locked of 100 gives
                // 0.0001 at bet 100, which is raised to 0.01.
                chanceToWin = Mathf.Clamp(chanceToWin, 0.01f, 1.00f);
                return chanceToWin;
            case 200:
                chanceToWin = Mathf.Pow(lockedItems / (float)totalAmountOfItems, 1.5f);
                chanceToWin = Mathf.Clamp(chanceToWin, 0.02f, 1.00f);
                return chanceToWin;
            case 300:
                chanceToWin = lockedItems / (float)totalAmountOfItems;
                chanceToWin = Mathf.Clamp(chanceToWin, 0.03f, 1.00f);
                return chanceToWin;
            case 400:
                chanceToWin = Mathf.Pow(lockedItems / (float)totalAmountOfItems, 0.5f);
                chanceToWin = Mathf.Clamp(chanceToWin, 0.04f, 1.00f);
                return chanceToWin;
            case 500:
                chanceToWin = Mathf.Pow(lockedItems / (float)totalAmountOfItems, 0.33333f);
                chanceToWin = Mathf.Clamp(chanceToWin, 0.05f, 1.00f);
                return chanceToWin;
            default:
                //this should never return
                return 1.0f;
        }
    }

    /// <summary>
    /// The outcome is decided here, before any reel moves. chance is an int from 0 to 99, and it
    /// wins when it is below winChance as a percentage. For example, 6.25% wins on 0 to 6, which is
    /// 7 of 100 rolls. Cash prizes are added to the balance and saved here, not when the animation
    /// ends.
    /// </summary>
    private Prize GiveRandomPrize()
    {
        int chance = Random.Range(0, 100);
        float winChance = WhatIsChanceToWin() * 100.0f;
        if (chance >= winChance)
        {
            // The losing roll, 0 to 99, is split as follows: 99 gives 10x the bet, 97–98 give 5x,
            // 95–96 give 3x, 92–94 give 1.5x, 88–91 give 1x and 84–87 give half the bet. 76–83
            // give a free spin, 36–75 a fake victory and 0–35 no win.
            int cash = Random.Range(0, 100);

            // This is reset on every losing roll, so a cash popup never shows an amount left over
            // from an earlier spin.
            _cashAmount = 0;

            if (cash == 99)
            {
                _cashAmount = _bet * 10;
                _gman.PlayerData.coins += _cashAmount;
                _gman.SaveGame();
                return Prize.CashPrize;
            }
            else if (cash >= 97)
            {
                _cashAmount = _bet * 5;
                _gman.PlayerData.coins += _cashAmount;
                _gman.SaveGame();
                return Prize.CashPrize;
            }
            else if (cash >= 95)
            {
                _cashAmount = _bet * 3;
                _gman.PlayerData.coins += _cashAmount;
                _gman.SaveGame();
                return Prize.CashPrize;
            }
            else if (cash >= 92)
            {
                // The result is rounded to whole coins. A bet of 300 pays 450.
                _cashAmount = Mathf.RoundToInt(_bet * 1.5f);
                _gman.PlayerData.coins += _cashAmount;
                _gman.SaveGame();
                return Prize.CashPrize;
            }
            else if (cash > 87)
            {
                _cashAmount = _bet;
                _gman.PlayerData.coins += _cashAmount;
                _gman.SaveGame();
                return Prize.CashPrize;
            }
            else if (cash > 83)
            {
                _cashAmount = Mathf.RoundToInt(_bet / 2.0f);
                _gman.PlayerData.coins += _cashAmount;
                _gman.SaveGame();
                return Prize.CashPrize;
            }
            else if (cash > 75)
            {
                return Prize.FreeSpin;
            }
            else if (cash > 35)
            {
                return Prize.FakeVictory;
            }

            return Prize.NoWin;
        }

        // Only types that still have locked items go into the pool, and the type is drawn with
        // equal weight. A single locked helmet is therefore as likely a pick as any one of many
        // locked cars. Lottery then chooses the specific id within the type.
        List<Prize> prizePool = new List<Prize>();

        if (_gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count > 0)
        {
            prizePool.Add(Prize.Car);
        }
        if (_gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count > 0)
        {
            prizePool.Add(Prize.Level);
        }
        if (_gman.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count > 0)
        {
            prizePool.Add(Prize.Helmet);
        }

        if (prizePool.Count > 0)
        {
            return prizePool[Random.Range(0, prizePool.Count)];
        }
        else return Prize.NoWin;
    }

    /// <summary>
    /// Builds the sprite asset name from the prize type and id. Car sprites use the car's nameKey
    /// instead of the id. The chest and free-spin symbols use fixed sprites, and any other prize
    /// type returns null.
    /// </summary>
    public static Sprite GetThumbSprite(Prize prizeType, int id)
    {
        Sprite spriteToReturn = null;
        StringBuilder sb = new StringBuilder();
        switch (prizeType)
        {

            case Prize.Car:
                CarBehavior carBehavior = GameManager.Instance.resourceManager.GetCar(id);
                sb.Append(carBehavior.nameKey);
                sb.Append("_red_built");
                spriteToReturn = AssetManager.Instance.GetSprite(sb.ToString());
                break;
            case Prize.Helmet:
                sb.Append("helmet");
                sb.Append(id);
                sb.Append("Red");
                spriteToReturn = AssetManager.Instance.GetSprite(sb.ToString());
                break;
            case Prize.Level:
                sb.Append("level");
                sb.Append(id);
                spriteToReturn = AssetManager.Instance.GetSprite(sb.ToString());
                break;
            case Prize.CashPrize:
                spriteToReturn = AssetManager.Instance.GetSprite("machine_chest");
                break;
            case Prize.FreeSpin:
                spriteToReturn = AssetManager.Instance.GetSprite("free_spin");
                break;
        }
        return spriteToReturn;
    }

    /// <summary>
    /// The array follows the set's enumeration order. Lottery only indexes it at random, so that
    /// order does not matter.
    /// </summary>
    private int[] HashSetToIntArray(HashSet<int> hashSet)
    {
        int[] arrayToReturn = new int[hashSet.Count];
        hashSet.CopyTo(arrayToReturn);
        return arrayToReturn;
    }

    private void Lottery()
    {
        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Casino", "Slot Machine Played With Bet" }, _bet);
        // The running flag and the disabled buttons are set first, so further clicks are ignored
        // until RunSlots clears them.
        _isSlotAnimRunning = true;
        SetCasinoButtonsInteractable(false);
        UpdateInfoScreen();

        // The locked sets are read before GiveRandomPrize runs, so the prize id below is drawn
        // from the items that were locked when the spin began.
        HashSet<int> lockedCarIds = _gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine);
        HashSet<int> lockedHelmetIds = _gman.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine);
        HashSet<int> lockedLevelIds = _gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine);

        int[] lockedCarIdsArray = HashSetToIntArray(lockedCarIds);
        int[] lockedHelmetIdsArray = HashSetToIntArray(lockedHelmetIds);
        int[] lockedLevelIdsArray = HashSetToIntArray(lockedLevelIds);

        // This can already change coins and save the game when the outcome is a cash prize.
        Prize prizeWon = GiveRandomPrize();
        Debug.Log("prize won: " + prizeWon);
        int prizeId = 0;

        switch (prizeWon)
        {
            case Prize.Car:
                // Random.Range with ints excludes the upper bound, so this picks a valid index.
                // The array is not empty here, because GiveRandomPrize only returns Car when
                // locked cars exist.
                prizeId = lockedCarIdsArray[Random.Range(0, lockedCarIdsArray.Length)];
                GameManager.Instance.AddItemToPlayersCollection(Utils.ItemType.Car, prizeId, true, true);
                Debug.Log("car added with id " + prizeId);
                // The array is rebuilt without the won id, so the decoy reel symbols never show
                // the item just won.
                lockedCarIds.Remove(prizeId);
                lockedCarIdsArray = HashSetToIntArray(lockedCarIds);
                // The achievement receives the absolute count of cars won from the casino, not an
                // increment.
                GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.WinCarsFromCasino, GameManager.Instance.GetUnlockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount);
                break;
            case Prize.Helmet:
                prizeId = lockedHelmetIdsArray[Random.Range(0, lockedHelmetIdsArray.Length)];
                GameManager.Instance.AddItemToPlayersCollection(Utils.ItemType.Helmet, prizeId, true, true);
                Debug.Log("helmet added with id " + prizeId);
                lockedHelmetIds.Remove(prizeId);
                lockedHelmetIdsArray = HashSetToIntArray(lockedHelmetIds);
                GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.WinHelmetsFromCasino, GameManager.Instance.GetUnlockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount);
                break;
            case Prize.Level:
                prizeId = lockedLevelIdsArray[Random.Range(0, lockedLevelIdsArray.Length)];
                GameManager.Instance.AddItemToPlayersCollection(Utils.ItemType.Level, prizeId, true, true);
                Debug.Log("level added with id " + prizeId);
                lockedLevelIds.Remove(prizeId);
                lockedLevelIdsArray = HashSetToIntArray(lockedLevelIds);
                GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.WinArenasFromCasino, GameManager.Instance.GetUnlockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount);
                break;
            default:
                break;
        }

        // The total of all casino-won items, with starters excluded, is computed again after the
        // award so that it includes this spin's item.
        int items = (GameManager.Instance.GetUnlockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount) + (GameManager.Instance.GetUnlockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount) + (GameManager.Instance.GetUnlockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount);
        GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.WinItemsFromCasino, items);

        // lockedContent holds only Car, Helmet and Level entries. It feeds both the random reel
        // filler and the symbols for losing rows.
        List<SlotEntry> lockedContent = new List<SlotEntry>();
        for (int i = 0; i < lockedCarIdsArray.Length; i++)
        {
            lockedContent.Add(new SlotEntry(Prize.Car, lockedCarIdsArray[i]));
        }
        for (int i = 0; i < lockedHelmetIdsArray.Length; i++)
        {
            lockedContent.Add(new SlotEntry(Prize.Helmet, lockedHelmetIdsArray[i]));
        }
        for (int i = 0; i < lockedLevelIdsArray.Length; i++)
        {
            lockedContent.Add(new SlotEntry(Prize.Level, lockedLevelIdsArray[i]));
        }

        Image[] slot1Images = slot1Anim.gameObject.GetComponentsInChildren<Image>();
        Image[] slot2Images = slot2Anim.gameObject.GetComponentsInChildren<Image>();
        Image[] slot3Images = slot3Anim.gameObject.GetComponentsInChildren<Image>();

        //set random images into the slot
        SetRandomSpritesToSlot(slot1Images, lockedContent);
        SetRandomSpritesToSlot(slot2Images, lockedContent);
        SetRandomSpritesToSlot(slot3Images, lockedContent);

        //set the sprite that will be shown after the slot animation
        SlotEntry[] slotsRow = new SlotEntry[3];
        // Losing rows are built so the three symbols never all share one type, because RunSlots
        // treats three equal types as a win.
        if (prizeWon == Prize.NoWin || prizeWon == Prize.FakeVictory)
        {
            //generate result if no prize is won
            SlotEntry slotResult1 = null;
            SlotEntry slotResult2 = null;
            if (lockedContent.Count > 0)
            {
                slotResult1 = lockedContent[Random.Range(0, lockedContent.Count)];
                // This loop always ends after one pass. A second pick of a different type is kept.
                // A pick of the same type is replaced by a chest or free-spin entry. Since
                // lockedContent holds only item types, in practice the replacement is a chest
                // entry.
                bool selectingSlot2 = true;
                while (selectingSlot2)
                {
                    slotResult2 = lockedContent[Random.Range(0, lockedContent.Count)];
                    if (slotResult2.prizeType != slotResult1.prizeType)
                    {
                        selectingSlot2 = false;
                    }
                    else
                    {
                        if (slotResult2.prizeType == Prize.CashPrize)
                        {
                            slotResult2 = new SlotEntry(Prize.FreeSpin, 0);
                        }
                        else if (slotResult2.prizeType == Prize.FreeSpin)
                        {
                            slotResult2 = new SlotEntry(Prize.CashPrize, 0);
                        }
                        else
                        {
                            slotResult2 = new SlotEntry(Prize.CashPrize, 0);
                        }
                        selectingSlot2 = false;
                    }
                }
            }

            if (prizeWon == Prize.NoWin)
            {
                // A no-win row shows an A-B-A pattern.
                slotsRow[0] = slotResult1;
                slotsRow[1] = slotResult2;
                slotsRow[2] = slotResult1;
            }
            else
            {
                // A fake victory shows A-A-B, so the first two reels match and the last one
                // misses.
                slotsRow[0] = slotResult1;
                slotsRow[1] = slotResult1;
                slotsRow[2] = slotResult2;
            }
        }
        else
        {
            // Every winning outcome, including cash and free spin, fills all three reels with the
            // same entry. For cash and free spin, prizeId is still 0.
            for (int i = 0; i < 3; i++)
            {
                slotsRow[i] = new SlotEntry(prizeWon, prizeId);
            }
        }

        AudioManager.Instance.FXPlayOneShot("slot_machine_running", true);
        StartCoroutine(RunSlots(slotsRow));
    }

    /// <summary>
    /// Randomizes only the images between the first and the last in the array, because RunSlots
    /// writes the result symbol into a reel's first and last children. Each filler image has a 70%
    /// chance (ran 3–9) of showing a random locked item. Otherwise, or when nothing is locked, it
    /// gets the chest or the free-spin sprite at even odds.
    /// </summary>
    private void SetRandomSpritesToSlot(Image[] images, List<SlotEntry> lockedContent)
    {
        for (int i = 1; i < images.Length - 1; i++)
        {
            int ran = Random.Range(0, 10);
            if (ran > 2)
            {
                if (lockedContent.Count > 0)
                {
                    SlotEntry entry = lockedContent[Random.Range(0, lockedContent.Count)];
                    SetSprite(entry.prizeType, entry.id, images[i]);
                }
                else
                {
                    int spriteIndex = Random.Range(0, 2);
                    if (spriteIndex == 0)
                    {
                        images[i].sprite = chestSprite;
                    }
                    else
                    {
                        images[i].sprite = freeSpinSprite;
                    }
                    images[i].SetNativeSize();
                }
            }
            else
            {
                int spriteIndex = Random.Range(0, 2);
                if (spriteIndex == 0)
                {
                    images[i].sprite = chestSprite;
                }
                else
                {
                    images[i].sprite = freeSpinSprite;
                }
                images[i].SetNativeSize();
            }
        }
    }

    /// <summary>
    /// Each sprite is shown at its native size, and helmets are then enlarged 2.5 times. NoWin and
    /// FakeVictory leave the image unchanged.
    /// </summary>
    private void SetSprite(Prize prize, int prizeID, Image image)
    {
        switch (prize)
        {
            case Prize.Car:
                image.sprite = GetThumbSprite(Prize.Car, prizeID);
                image.SetNativeSize();
                break;
            case Prize.Helmet:
                image.sprite = GetThumbSprite(Prize.Helmet, prizeID);
                image.SetNativeSize();
                Vector2 originalSize = image.GetComponent<RectTransform>().rect.size;
                image.GetComponent<RectTransform>().sizeDelta = new Vector2(originalSize.x * 2.5f, originalSize.y * 2.5f);
                break;
            case Prize.Level:
                image.sprite = GetThumbSprite(Prize.Level, prizeID);
                image.SetNativeSize();
                break;
            case Prize.CashPrize:
                image.sprite = chestSprite;
                image.SetNativeSize();
                break;
            case Prize.FreeSpin:
                image.sprite = freeSpinSprite;
                image.SetNativeSize();
                break;
        }
    }

    /// <summary>
    /// Returns a localization key, not display text, and returns an empty string when the id is not
    /// in the matching content table. Callers pass the result through _lman.GetString.
    /// </summary>
    public static string GetPrizeName(Prize prizeType, int id)
    {
        string nameToReturn = string.Empty;
        ResourceManager rm = GameManager.Instance.resourceManager;
        switch (prizeType)
        {
            case CasinoMenu.Prize.Car:
                if (rm.carContentInfo.ContainsKey(id))
                {
                    nameToReturn = rm.carContentInfo[id].localizationKey;
                }
                break;
            case CasinoMenu.Prize.Level:
                if (rm.levelContentInfo.ContainsKey(id))
                {
                    nameToReturn = rm.levelContentInfo[id].nameKey;
                }
                break;
            case CasinoMenu.Prize.Helmet:
                if (rm.helmetContentInfo.ContainsKey(id))
                {
                    nameToReturn = rm.helmetContentInfo[id].nameKey;
                }
                break;
        }
        return nameToReturn;
    }

    /// <summary>
    /// Starts the three reels one after another, slotAnimDelay apart. Each reel gets its result
    /// sprite on its last child one frame after its trigger. The coroutine then waits for the third
    /// reel, copies the results onto each reel's first child, and settles the outcome from the
    /// row's symbol types.
    /// </summary>
    IEnumerator RunSlots(SlotEntry[] finalRow)
    {
        infoScreenAnim.SetTrigger(_showBetScreenParam);
        GameObject slot1 = slot1Anim.gameObject;
        slot1Anim.SetTrigger(_runSlotParam);
        yield return new WaitForEndOfFrame();
        SetSprite(finalRow[0].prizeType, finalRow[0].id, slot1.transform.GetChild(slot1.transform.childCount - 1).GetComponent<Image>());
        yield return new WaitForSeconds(slotAnimDelay);
        infoScreenAnim.SetTrigger(_showBetScreenParam);
        GameObject slot2 = slot2Anim.gameObject;
        slot2Anim.SetTrigger(_runSlotParam);
        yield return new WaitForEndOfFrame();
        SetSprite(finalRow[1].prizeType, finalRow[1].id, slot2.transform.GetChild(slot2.transform.childCount - 1).GetComponent<Image>());
        yield return new WaitForSeconds(slotAnimDelay);
        infoScreenAnim.SetTrigger(_showBetScreenParam);
        GameObject slot3 = slot3Anim.gameObject;
        slot3Anim.SetTrigger(_runSlotParam);
        yield return new WaitForEndOfFrame();
        SetSprite(finalRow[2].prizeType, finalRow[2].id, slot3.transform.GetChild(slot3.transform.childCount - 1).GetComponent<Image>());
        yield return new WaitForSeconds(slotAnimDelay);
        // Only the third reel is polled. The coroutine waits one frame at a time while that reel's
        // base layer is in the "CasinoSlotAnimation" state.
        while (slot3Anim.GetCurrentAnimatorStateInfo(0).IsName("CasinoSlotAnimation"))
        {
            yield return new WaitForEndOfFrame();
        }
        ledRibbonAnimLeft.SetBool(_animateLedsParam, false);
        ledRibbonAnimRight.SetBool(_animateLedsParam, false);
        infoScreenAnim.SetTrigger(_showBetScreenParam);
        // After the spin, child 0 of each reel shows the result, matching the last child that was
        // set during the spin.
        SetSprite(finalRow[0].prizeType, finalRow[0].id, slot1.transform.GetChild(0).GetComponent<Image>());
        SetSprite(finalRow[1].prizeType, finalRow[1].id, slot2.transform.GetChild(0).GetComponent<Image>());
        SetSprite(finalRow[2].prizeType, finalRow[2].id, slot3.transform.GetChild(0).GetComponent<Image>());
        chanceText.text = (WhatIsChanceToWin() * 100f).ToString("0.0") + "%";
        // Three free-spin symbols start another Lottery after 1.5 seconds. The running flag is
        // cleared because Lottery sets it again. The buttons are not re-enabled, since Lottery
        // keeps them disabled, and no bet is charged.
        if (finalRow[0].prizeType == Prize.FreeSpin && finalRow[1].prizeType == Prize.FreeSpin && finalRow[2].prizeType == Prize.FreeSpin)
        {
            AudioManager.Instance.FXPlayOneShot("slot_machine_victory", true);
            ShowWinPopUp(_lman.GetString("free_spin"), freeSpinSprite, new Vector2(2f, 2f));
            yield return new WaitForSeconds(1.5f);
            _isSlotAnimRunning = false;
            Lottery();
        }
        else if (finalRow[0].prizeType == Prize.CashPrize && finalRow[1].prizeType == Prize.CashPrize && finalRow[2].prizeType == Prize.CashPrize)
        {
            // The cash was credited in GiveRandomPrize, so this branch only shows the popup and
            // plays the coin animation with the amount stored in _cashAmount.
            AudioManager.Instance.FXPlayOneShot("slot_machine_victory", true);
            ShowWinPopUp(_cashAmount.ToString() + " " + _lman.GetString("coins"), chestSprite, new Vector2(2f, 2f));
            GameManager.Instance.PlayFlyingCoins(_cashAmount, true);
            _isSlotAnimRunning = false;
            SetCasinoButtonsInteractable(true);
        }
        else if (finalRow[0].prizeType == finalRow[1].prizeType && finalRow[0].prizeType == finalRow[2].prizeType)
        {
            AudioManager.Instance.FXPlayOneShot("slot_machine_victory", true);
            // Item wins get a popup image scale by type: 1 for levels, 6 for helmets and 2 for
            // cars.
            if (finalRow[0].prizeType == Prize.Level)
            {
                ShowWinPopUp(_lman.GetString(GetPrizeName(finalRow[0].prizeType, finalRow[0].id)), GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(1f, 1f));
            }
            else if (finalRow[0].prizeType == Prize.Helmet)
            {
                ShowWinPopUp(_lman.GetString(GetPrizeName(finalRow[0].prizeType, finalRow[0].id)), GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(6f, 6f));
            }
            else
            {
                ShowWinPopUp(_lman.GetString(GetPrizeName(finalRow[0].prizeType, finalRow[0].id)), GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(2f, 2f));
            }
            _isSlotAnimRunning = false;
            SetCasinoButtonsInteractable(true);
            int totalAmountOfItems = (_gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount) + (_gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount) + (_gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount);
            int lockedItems = _gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count + _gman.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count + _gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count;
            // Reports the share of casino items now unlocked. For example, 10 locked of 40 sends
            // 0.75.
            float unlockedPercent = 1.0f - ((float)lockedItems / totalAmountOfItems);
            AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Slot machine", "Prize won", "Unlock percentage" }, unlockedPercent);
        }
        else
        {
            // Losing rows, both no-win and fake victory, land here, because their symbol types
            // never all match.
            _isSlotAnimRunning = false;
            SetCasinoButtonsInteractable(true);
        }
        // Runs on every path, including the free-spin path after the chained Lottery has started,
        // so the counters reflect the items won.
        UpdateInfoScreen();
    }

}
