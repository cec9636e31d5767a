/*
 * Runs the pre-match selection screen, where five scroll lists pick the arena, each side's car and
 * each side's helmet. Each list writes its choice into GameManager.Instance.matchSettings from its
 * ItemSelected callback and records in UnlockedItemSelected whether that choice is the random
 * entry (id 0) or an opened item. The menu polls those five flags every frame to gate the start
 * button, and checks them again in OnClickPlay before loading the "Game" scene. OnEnable arranges
 * which lists are visible based on which players are AI, Show resets every list to its random
 * entry, and SwapCarsToHelmets alternates car and helmet lists in two-player play. Each list sorts
 * its content with opened items first, reserves index 0 for random, and builds item objects lazily
 * into a per-index cache.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Screen controller that owns references to the five selection lists and their layout buttons and
/// decides when a match may start.
/// </summary>
public class CarSelectionMenu : MenuScreenBase {

    //PUBLIC VARS
    
    // UI Elements
    public GameObject chooseHelmetButton;
    public Sprite helmetUpImage;
    public Sprite helmetDownImage;
    public Sprite carUpImage;
    public Sprite carDownImage;
    public GameObject enableBlueCarsScrollButton;
    public GameObject enableRedCarsScrollButton;
    public GameObject enableBlueHelmetsScrollButton;
    public GameObject enableRedHelmetsScrollButton;
    public GameObject enableArenasScrollButton;
    public GameObject scrollViewCarsBlue;
    public GameObject scrollViewCarsRed;
    public GameObject scrollViewHelmetsBlue;
    public GameObject scrollViewHelmetsRed;
    public GameObject scrollViewArenas;
    public GameObject caption;
    public GameObject startGameButton;

    private LocalizationManager lman;

    [SerializeField]
    public GameObject carSelectionScrollViewItemPrefab;

    // PRIVATE VARS

    private bool _resourcesLoaded = false;

    private int _activeBlueCarID;
    private int _activeRedCarID;
    private int _activeBlueHelmetID;
    private int _activeRedHelmetID;
    private int _activeArena;

    private bool _scrollListButtonSelected = false;
    private bool _submitButtonDown;
    private bool _scrollListActive;

    /// <summary>
    /// Tells which pair of lists the two-player layout currently shows. SwapCarsToHelmets inverts
    /// it before applying it, so it must always match the views that are actually active.
    /// </summary>
    private bool showCars = true;

    protected override void Update()
    {
        base.Update();

        // The start button is enabled only when all five lists hold a playable choice. Hidden
        // lists still count: their flags keep whatever their last selection set, starting from
        // true.
        if(scrollViewArenas.GetComponent<ArenaScrollView>().UnlockedItemSelected && 
           scrollViewCarsBlue.GetComponent<CarScrollView>().UnlockedItemSelected &&
           scrollViewCarsRed.GetComponent<CarScrollView>().UnlockedItemSelected &&
           scrollViewHelmetsBlue.GetComponent<HelmetScrollView>().UnlockedItemSelected &&
           scrollViewHelmetsRed.GetComponent<HelmetScrollView>().UnlockedItemSelected)
        {
            startGameButton.GetComponent<SoundButton>().interactable = true;
        }
        else
        {
            startGameButton.GetComponent<SoundButton>().interactable = false;
        }
    }

    public override void Show()
    {
        base.Show();

        // Each Refresh puts its list back on index 0, the random entry; the arena list also
        // rebuilds itself first if the game mode changed since it was built.
        scrollViewArenas.GetComponent<ArenaScrollView>().Refresh();
        scrollViewCarsBlue.GetComponent<CarScrollView>().Refresh();
        scrollViewCarsRed.GetComponent<CarScrollView>().Refresh();
        scrollViewHelmetsBlue.GetComponent<HelmetScrollView>().Refresh();
        scrollViewHelmetsRed.GetComponent<HelmetScrollView>().Refresh();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        lman = LocalizationManager.Instance;

        GameManager gman = GameManager.Instance;
        // ArenaScrollView.CreateList and Refresh read matchSettings.gameMode, so the mode chosen
        // earlier is copied in here for the arena list to filter by.
        gman.matchSettings.gameMode = gman.selectedGameMode;

        if (gman.selectedGameMode == Utils.GameMode.Classic)
        {
            scrollViewArenas.GetComponent<ArenaScrollView>().SetKothModeLevels(false);
        }

        else if (gman.selectedGameMode == Utils.GameMode.Koth)
        {
            scrollViewArenas.GetComponent<ArenaScrollView>().SetKothModeLevels(true);
        }

        else Debug.LogError("Car selection screen entered with invalid game mode");

        // One human on blue against an AI on red: only the blue car and blue helmet lists are
        // shown, side by side, and the swap button is hidden. Other AI combinations skip both
        // layout branches and keep the current arrangement.
        if (!gman.matchSettings.p1AIOn && gman.matchSettings.p2AIOn)      
        {
            scrollViewCarsBlue.SetActive(true);
            scrollViewHelmetsBlue.SetActive(true);

            scrollViewCarsRed.SetActive(false);
            scrollViewHelmetsRed.SetActive(false);

            chooseHelmetButton.SetActive(false);

            //change target frame of reference to the now-active helmet scroll view
            RectTransform targetSpace = (RectTransform)scrollViewHelmetsBlue.transform;
            RectTransform previousSpace = (RectTransform)scrollViewHelmetsRed.transform;
            // The blue helmet list takes the red helmet list's anchors and parent, then its world
            // position. Position is assigned last so the list lands exactly where the red list
            // sits, however the reparenting moved it.
            targetSpace.anchorMin = previousSpace.anchorMin;
            targetSpace.anchorMax = previousSpace.anchorMax;
            targetSpace.parent = previousSpace.parent;
            targetSpace.position = previousSpace.position;

            showCars = true;

            //hardcode player 2 car and helmet to default
            _gman.matchSettings.p2Car = 0;
            // The AI side's car and helmet are set to 0, the same id the lists use for their
            // random entry.
            _gman.matchSettings.p2Helmet = 0;

            //change parent frame of reference to shuffle enable scroll buttons
            RectTransform buttonTargetSpace = enableBlueHelmetsScrollButton.GetComponent<RectTransform>();
            RectTransform buttonPreviousSpace = enableRedCarsScrollButton.GetComponent<RectTransform>();
            // The enable button for blue helmets is moved into the slot of the red cars button in
            // the same way, anchors and parent first and position last.
            buttonTargetSpace.anchorMin = buttonPreviousSpace.anchorMin;
            buttonTargetSpace.anchorMax = buttonPreviousSpace.anchorMax;
            buttonTargetSpace.parent = buttonPreviousSpace.parent;
            buttonTargetSpace.position = buttonPreviousSpace.position;

            positionEnableScrolllistButtons();
        }

        else if (!gman.matchSettings.p1AIOn && !gman.matchSettings.p2AIOn) 
        {
            scrollViewCarsBlue.SetActive(true);
            scrollViewHelmetsBlue.SetActive(false);
            scrollViewCarsRed.SetActive(true);
            scrollViewHelmetsRed.SetActive(false); 

            chooseHelmetButton.SetActive(true);

            //change target frame of reference to the now-active helmet scroll view
            RectTransform targetSpace = (RectTransform)scrollViewHelmetsBlue.transform;
            // The blue helmet list is stacked over the blue car list so that a swap shows the
            // helmets in the same place. The red helmet list is not moved by this branch.
            RectTransform previousSpace = (RectTransform)scrollViewCarsBlue.transform;
            targetSpace.anchorMin = previousSpace.anchorMin;
            targetSpace.anchorMax = previousSpace.anchorMax;
            targetSpace.parent = previousSpace.parent;
            targetSpace.position = previousSpace.position;

            // This has to agree with the views just activated, because SwapCarsToHelmets flips
            // this flag before it acts. The swap button offers the helmets again.
            showCars = true;
            // The swap button gets its helmet icons for both the normal and pressed states,
            // because car lists are what is showing now.
            SpriteState st = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
            st.pressedSprite = helmetDownImage;
            chooseHelmetButton.GetComponent<SoundButton>().spriteState = st;
            chooseHelmetButton.GetComponent<Image>().sprite = helmetUpImage;

            //change parent frame of reference to shuffle enable scroll buttons
            RectTransform buttonTargetSpace = enableBlueHelmetsScrollButton.GetComponent<RectTransform>();
            RectTransform buttonPreviousSpace = enableBlueCarsScrollButton.GetComponent<RectTransform>();
            buttonTargetSpace.anchorMin = buttonPreviousSpace.anchorMin;
            buttonTargetSpace.anchorMax = buttonPreviousSpace.anchorMax;
            buttonTargetSpace.parent = buttonPreviousSpace.parent;
            buttonTargetSpace.position = buttonPreviousSpace.position;

            positionEnableScrolllistButtons();
        }

        //hide all enablebuttons the scrollbars
        enableBlueCarsScrollButton.SetActive(false);
        enableRedCarsScrollButton.SetActive(false);
        enableBlueHelmetsScrollButton.SetActive(false);
        enableRedHelmetsScrollButton.SetActive(false);
        enableArenasScrollButton.SetActive(false);
    }

    protected override void OnAppleTVBackButtonClick()
    {
        // While a list has input, back first returns focus to the screen's first button and turns
        // all lists off; only a second back leaves the screen.
        if (_scrollListActive)
        {
            // Focus is moved before the lists are disabled, so the event system keeps a selected
            // object throughout.
            EventSystem.current.SetSelectedGameObject(firstSelectedButton);
            
            disableAllScrollLists();
        }
        else 
        {
            TransitionToPreviousScreen();
        }
    }

    public void setArenaScrollActive()
    {

    }

    public void setBlueCarsScrollActive()
    {
        
    }

    public void setBlueHelmetsScrollActive()
    {
    }

    public void setRedCarsScrollActive()
    {
        
    }

    public void setRedHelmetsScrollActive()
    {
    }

    public void positionEnableScrolllistButtons()
    {
        GameManager gman = GameManager.Instance;

        Vector2 p2EnableButtonScrollActivePosition = new Vector2(-0.5f, -4.5f);
    }

    /// <summary>
    /// Turns off touch and controller input on all five lists, lets touches start anywhere again,
    /// and drops any touches already in progress. The flags are set before CancelAllTouches so the
    /// cancelled touches cannot be picked up again by input that is still enabled.
    /// </summary>
    public void disableAllScrollLists()
    {
        ScrollViewBehavior blueCarScrollView = scrollViewCarsBlue.GetComponent<ScrollViewBehavior>();
        blueCarScrollView.touchEnabled = false;
        blueCarScrollView.inputControlEnabled = false;
        blueCarScrollView.allowTouchFromAnywhere = true;
        blueCarScrollView.CancelAllTouches();

        ScrollViewBehavior redCarScrollView = scrollViewCarsRed.GetComponent<ScrollViewBehavior>();
        redCarScrollView.touchEnabled = false;
        redCarScrollView.inputControlEnabled = false;
        redCarScrollView.allowTouchFromAnywhere = true;
        redCarScrollView.CancelAllTouches();

        ScrollViewBehavior blueHelmetScrollView = scrollViewHelmetsBlue.GetComponent<ScrollViewBehavior>();
        blueHelmetScrollView.touchEnabled = false;
        blueHelmetScrollView.inputControlEnabled = false;
        blueHelmetScrollView.allowTouchFromAnywhere = true;
        blueHelmetScrollView.CancelAllTouches();

        ScrollViewBehavior redHelmetScrollView = scrollViewHelmetsRed.GetComponent<ScrollViewBehavior>();
        redHelmetScrollView.touchEnabled = false;
        redHelmetScrollView.inputControlEnabled = false;
        redHelmetScrollView.allowTouchFromAnywhere = true;
        redHelmetScrollView.CancelAllTouches();

        ScrollViewBehavior arenaScrollView = scrollViewArenas.GetComponent<ScrollViewBehavior>();
        arenaScrollView.touchEnabled = false;
        arenaScrollView.inputControlEnabled = false;
        arenaScrollView.allowTouchFromAnywhere = true;
        arenaScrollView.CancelAllTouches();
    }

    /// <summary>
    /// Starts a match only if every list holds a playable choice and the first player's car and the
    /// arena pass a second check against the opened ids. Music change and score reset happen before
    /// the checks, on every click.
    /// </summary>
    public void OnClickPlay()
    {
        GameManager.Instance.matchSettings.gameMode = GameManager.Instance.selectedGameMode;
        AudioManager.Instance.ChangeMusic(AudioManager.Instance.basicMusicFile);

        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;

        //make sure all scroll views are completely filled (i.e. car/helmet/etc are actually selected and legal to play)
        if (scrollViewArenas.GetComponent<ArenaScrollView>().UnlockedItemSelected &&
           scrollViewCarsBlue.GetComponent<CarScrollView>().UnlockedItemSelected &&
           scrollViewCarsRed.GetComponent<CarScrollView>().UnlockedItemSelected &&
           scrollViewHelmetsBlue.GetComponent<HelmetScrollView>().UnlockedItemSelected &&
           scrollViewHelmetsRed.GetComponent<HelmetScrollView>().UnlockedItemSelected)
        {

            // Check to see if selected items are unlocked
            if (_gman.matchSettings.p1Car == 0 ||
                _gman.PlayerData.openCarIds.Contains(_gman.matchSettings.p1Car))
            {
                // Id 0 means random and passes without any lookup. For example, level 0 with p1Car
                // 4 starts only if 4 is in openCarIds.
                if (_gman.matchSettings.level == 0 ||
                    _gman.PlayerData.openLevelIds.Contains(_gman.matchSettings.level))
                {
                    // Clearing currentMission means the match is started from this menu and not
                    // from a mission.
                    GameManager.Instance.currentMission = null;

                    int blueCar = _gman.matchSettings.p1Car;
                    int redCar = _gman.matchSettings.p2Car;
                    int lvl = _gman.matchSettings.level;

                    // An AI second player logs a one-player event for King of the Hill or Classic
                    // mode. Otherwise a two-player event is logged, which also records the red
                    // car.
                    if (_gman.matchSettings.p2AIOn)
                    {
                        if (_gman.matchSettings.gameMode == Utils.GameMode.Koth)
                        {
                            AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Game", "Started", "1P KOTH",  "From menu"});
                            AnalyticsController.FlurryEvent("1P_KOTH_STARTED_P", new Dictionary<string, string> { { "p1Car", blueCar.ToString() }, { "level", lvl.ToString() }, { "from", "menu" } });
                        }
                        else if (_gman.matchSettings.gameMode == Utils.GameMode.Classic)
                        {
                            AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Game", "Started", "1P Classic", "From menu" });
                            AnalyticsController.FlurryEvent("1P_MATCH_STARTED_P", new Dictionary<string, string> { { "p1Car", blueCar.ToString() }, { "level", lvl.ToString() }, { "from", "menu" } });
                        }
                    }
                    else
                    {
                        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Game", "Started", "2P Classic", "From menu" });
                        AnalyticsController.FlurryEvent("2P_MATCH_STARTED_P", new Dictionary<string, string> { { "p1Car", blueCar.ToString() }, { "p2Car", redCar.ToString() }, { "level", lvl.ToString() }, { "from", "menu" } });
                    }

                    _gman.matchSettings.demoMode = false;
                   
                    // SceneManager.LoadScene in single mode takes effect at the next frame, so the
                    // state set after the call is still in place when the game scene starts.
                    SceneManager.LoadScene("Game");
                    GameManager.Instance.activeScene = Utils.Scenes.Main;
                    // Returning here skips the failure log that every rejected click reaches.
                    return;
                }
            }
        }

        // Reached when any of the five lists, the first player's car or the arena fails its check.
        Debug.Log("Not selected playable car / helmet / arena");
    }

    /// <summary>
    /// The Conditional attribute drops every call to this method from builds without the DEBUG
    /// symbol. The flag is set first so the regular start path below runs with random mirror
    /// matches on.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public void PlayRandomMirrorMatch()
    {
        _gman.randomMirrorMatchesOn = true;
        OnClickPlay();
    }

    //Swaps active scroll views between cars and helmets
    public void SwapCarsToHelmets()
    {
        // The flag is flipped first, so afterwards it names what is on screen. From the value true
        // set in OnEnable, the first call makes it false, shows both helmet lists and puts car
        // icons on the button.
        showCars = !showCars;

        if (showCars)
        {
            SpriteState st = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
            st.pressedSprite = helmetDownImage;
            chooseHelmetButton.GetComponent<SoundButton>().spriteState = st;
            chooseHelmetButton.GetComponent<Image>().sprite = helmetUpImage;
            scrollViewCarsBlue.SetActive(true);
            scrollViewCarsRed.SetActive(true);
            scrollViewHelmetsBlue.SetActive(false);
            scrollViewHelmetsRed.SetActive(false);
            
        }
        else
        {
            SpriteState st = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
            st.pressedSprite = carDownImage;
            chooseHelmetButton.GetComponent<SoundButton>().spriteState = st;
            chooseHelmetButton.GetComponent<Image>().sprite = carUpImage;
            scrollViewCarsBlue.SetActive(false);
            scrollViewCarsRed.SetActive(false);
            scrollViewHelmetsBlue.SetActive(true);
            scrollViewHelmetsRed.SetActive(true);
        }
    }
}
public partial class ArenaScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener {
    const bool HIDE_ACHIEVEMENT_LEVELS = false;

    [SerializeField]
    public GameObject scrollViewItemPrefab;
    [SerializeField]
    public GameObject highlightImageObj;

    /// <summary>
    /// Arenas in display order; scroll index i maps to _arenas[i - 1], and index 0 is the random
    /// entry.
    /// </summary>
    private List<ContentInfo> _arenas = new List<ContentInfo>();
    /// <summary>
    /// Item objects keyed by scroll index. They are built on first request and reused until Refresh
    /// rebuilds the list.
    /// </summary>
    private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
    /// <summary>
    /// Starts true so that the default random entry counts as playable before any selection
    /// arrives.
    /// </summary>
    private bool _unlockedItemSelected = true;
    /// <summary>
    /// The game mode the list was last built for; Refresh compares it with matchSettings to decide
    /// whether to rebuild.
    /// </summary>
    private Utils.GameMode _selectedGameMode;

    public bool UnlockedItemSelected 
    {
        get
        {
            return _unlockedItemSelected;
        }
        private set
        {
            _unlockedItemSelected = value;
        }
    }

    /// <summary>
    /// Collects every level that is not unreleased and, in King of the Hill mode, only those marked
    /// allowedInKothMode, then sorts them and selects the random entry.
    /// </summary>
    public override void CreateList() {
        GameManager gman = GameManager.Instance;

        _arenas.Clear();
        _selectedGameMode = GameManager.Instance.matchSettings.gameMode;

        foreach (ContentInfo info in GameManager.Instance.resourceManager.levelContentInfo.Values) {
            if (info.unlockedBy == Utils.UnlockedBy.Unreleased) {
                continue;
            }

            //If this is a Koth match - drop all levels that are not tagged in ContentInfo as allowedInKothMode
            if (_selectedGameMode == Utils.GameMode.Koth && !info.allowedInKothMode)
                continue;

            _arenas.Add(info);
        }

        // Opened levels come first, then levels are ordered by theme enum value, then by id. For
        // example, an open level of theme 2 goes before a closed level of theme 0, and two open
        // levels of theme 1 with ids 7 and 3 give 3 first.
        _arenas.Sort((ContentInfo x, ContentInfo y) => {
            bool xOpen = gman.PlayerData.openLevelIds.Contains(x.id);
            bool yOpen = gman.PlayerData.openLevelIds.Contains(y.id);

            // open in one but not the other = the one that is open comes first
            if (xOpen && !yOpen) {
                return -1;
            } else if (!xOpen && yOpen) {
                return 1;
            } else {
                int themeCmp = (int)x.theme - (int)y.theme;
                if (themeCmp != 0) {
                    return themeCmp;
                } else {
                    return x.id.CompareTo(y.id);
                }
            }
        });

        // _arenas + 1 to account for the random option
        itemCount = _arenas.Count + 1;
        ItemCountChanged();
        // Registering itself as listener routes the base class's selection callbacks to
        // ItemSelected below.
        listener = this;

        // Set the default arena to random.
        CurrentItem = 0;
    }

    /// <summary>
    /// Returns the cached item for an index, or builds, caches and returns it when loadIfNotInCache
    /// is set; otherwise a missing entry gives null. A cached item built while locked is redrawn as
    /// unlocked once its level id appears in openLevelIds.
    /// </summary>
    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache) {
        GameObject retObj;

        try {
            retObj = _itemCache[index];

            CarSelectionScrollViewItem item = retObj.GetComponent<CarSelectionScrollViewItem>();
            // isLocked itself is not cleared here, so these updates repeat on every later lookup
            // of that item.
            if (item.isLocked && GameManager.Instance.PlayerData.openLevelIds.Contains(item.objectId)) {
                item.infobuttonObj.SetActive(false);
                item.nameObj.SetActive(true);
                item.imageObj.GetComponent<Image>().color = Color.white;                
            }
        } catch (KeyNotFoundException) {
            retObj = null;
        }

        if (retObj == null && loadIfNotInCache) {
            // Index 0 passes null to build the random entry; any other index takes the arena one
            // place lower in the sorted list.
            retObj = CreateArenaScrollViewItem(index == 0 ? null : _arenas[index - 1]);
            _itemCache[index] = retObj;
        }

        return retObj;
    }

    public override void ObjectHidden(GameObject item) {

    }

    private GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId) {
        GameObject newItem = Instantiate(scrollViewItemPrefab);
        CarSelectionScrollViewItem selectButton = newItem.GetComponent<CarSelectionScrollViewItem>();

        // The random entry (id 0) is never locked. The multi-sprite flag passed below is true only
        // when more than one sprite is supplied.
        bool isLocked = (objectId != 0 && !GameManager.Instance.PlayerData.openLevelIds.Contains(objectId));
        selectButton.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, isLocked, Utils.ItemType.Level, false);
        selectButton.objectId = objectId;

        //Setup trophy badges
        if (selectButton.trophyImage != null && selectButton.trophyLabel != null)
        {
            // Only King of the Hill lists show a trophy, and only for levels that already have a
            // recorded high score, which becomes the label text. Prefabs without both trophy
            // objects skip this entirely.
            if(_selectedGameMode == Utils.GameMode.Koth && GameManager.Instance.PlayerData.kothHighScores.ContainsKey(objectId))
            {
                selectButton.trophyImage.SetActive(true);
                selectButton.trophyLabel.SetActive(true);

                var trophyScore = GameManager.Instance.PlayerData.kothHighScores[objectId];
                selectButton.trophyLabel.GetComponent<Text>().text = trophyScore.ToString();
            }
            else //Hide trophy
            {
                selectButton.trophyImage.SetActive(false);
                selectButton.trophyLabel.SetActive(false);
            }
        }
        
        return newItem;
    }

    public void SetKothModeLevels(bool kothModeLevels)
    {
    }

    /// <summary>
    /// Stores the chosen level for the match and records whether it is random or opened. The menu
    /// reads this flag to gate the start button.
    /// </summary>
    public void ItemSelected(GameObject item, ScrollViewBehavior sender) {
        CarSelectionScrollViewItem csItem = item.GetComponent<CarSelectionScrollViewItem>();
        GameManager.Instance.matchSettings.level = csItem.objectId;
        UnlockedItemSelected = (csItem.objectId == 0 || GameManager.Instance.PlayerData.openLevelIds.Contains(csItem.objectId));
    }

    /// <summary>
    /// Rebuilds only when the game mode changed; the cache is cleared first so items built under
    /// the old order are not handed out at the new indexes.
    /// </summary>
    public void Refresh()
    {
        base.Refresh();

        // the game mode may have changed, so the list has to be recreated.
        if (GameManager.Instance.matchSettings.gameMode != _selectedGameMode)
        {
            _itemCache.Clear();
            CreateList();
        }

        // Every refresh lands on the random arena, whether or not the list was rebuilt.
        CurrentItem = 0;
    }

    public override void ScrollUpdate() {
        base.ScrollUpdate();
    }

    private void Highlight()
    {
        if(highlightImageObj != null)
        {
            highlightImageObj.SetActive(true);
        }
    }

    private void ResetAnimation()
    {
        if (highlightImageObj != null)
        {
            // Fires the Animator trigger named "Reset" on the highlight object, when one is
            // assigned.
            highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
        }
    }

    private void UnHighlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(false);
        }
    }
}
public partial class CarScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener {
    const bool HIDE_ACHIEVEMENT_CARS = false;

    [SerializeField]
    public GameObject scrollViewItemPrefab;
    /// <summary>
    /// A value of 1 writes p1Car and builds blue items; any other value writes p2Car and builds red
    /// items.
    /// </summary>
    [SerializeField]
    public int playerIndex = 1;
    [SerializeField]
    public GameObject highlightImageObj;

    /// <summary>
    /// True until a selection says otherwise, so the random default counts as playable.
    /// </summary>
    private bool _unlockedItemSelected = true;
    private List<ContentInfo> _cars = new List<ContentInfo>();
    private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();

    public bool UnlockedItemSelected {
        get {
            return _unlockedItemSelected;
        }
        private set {
            _unlockedItemSelected = value;
        }
    }

    /// <summary>
    /// Appends every released car from the resource manager, sorts them and selects the random
    /// entry at index 0.
    /// </summary>
    public override void CreateList() {
        GameManager gman = GameManager.Instance;

        // Loop through all the cars and add them to our list.
        foreach (ContentInfo info in gman.resourceManager.carContentArray) {
            // Skip unreleased content.
            if (info.unlockedBy == Utils.UnlockedBy.Unreleased)
            {
                continue;
            }
            
            _cars.Add(info);
        }

        // Sort by unlocked / theme / id
        _cars.Sort((ContentInfo x, ContentInfo y) => {
            bool xOpen = gman.PlayerData.openCarIds.Contains(x.id);
            bool yOpen = gman.PlayerData.openCarIds.Contains(y.id);

            // open in one but not the other = the one that is open comes first
            if (xOpen && !yOpen) {
                return -1;
            } else if (!xOpen && yOpen) {
                return 1;
            } else {
                int themeCmp = (int)x.theme - (int)y.theme;
                if (themeCmp != 0) {
                    return themeCmp;
                } else {
                    return x.id.CompareTo(y.id);
                }
            }
        });

        // The extra slot is the random car at index 0.
        itemCount = _cars.Count + 1;       
        listener = this;

        // Set the default car to random.
        CurrentItem = 0;
    }

    /// <summary>
    /// Same cache pattern as the arena list, but the unlocked check uses openCarIds.
    /// </summary>
    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache) {
        GameObject retObj;
        try {
            retObj = _itemCache[index];

            CarSelectionScrollViewItem item = retObj.GetComponent<CarSelectionScrollViewItem>();
            if (item.isLocked && GameManager.Instance.PlayerData.openCarIds.Contains(item.objectId)) {
                item.infobuttonObj.SetActive(false);
                item.nameObj.SetActive(true);
                item.imageObj.GetComponent<Image>().color = Color.white;
            }
        }
        catch (KeyNotFoundException) {
            retObj = null;
        }

        if (retObj == null && loadIfNotInCache) {
            // Builds blue or red versions from playerIndex. Index 0 passes null for the random
            // car.
            retObj = CreateCarScrollViewItem(playerIndex == 1, index == 0 ? null : _cars[index - 1]);
            _itemCache[index] = retObj;
        }

        return retObj;
    }

    public override void ObjectHidden(GameObject item) {
    }

    private GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue) {
        GameObject newItem = Instantiate(scrollViewItemPrefab);
        CarSelectionScrollViewItem selectButton = newItem.GetComponent<CarSelectionScrollViewItem>();

        // Id 0 (random) is never locked; any other car is locked unless it is in openCarIds.
        bool isLocked = (objectId != 0 && !GameManager.Instance.PlayerData.openCarIds.Contains(objectId));
        selectButton.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, isLocked, Utils.ItemType.Car, isBlue);
        selectButton.objectId = objectId;

        return newItem;
    }

    /// <summary>
    /// Writes the chosen car to the player slot given by playerIndex and records whether it is
    /// random or opened.
    /// </summary>
    public void ItemSelected(GameObject item, ScrollViewBehavior sender) {
        CarSelectionScrollViewItem csItem = item.GetComponent<CarSelectionScrollViewItem>();
        if (playerIndex == 1) {
            GameManager.Instance.matchSettings.p1Car = csItem.objectId;
        } else {
            GameManager.Instance.matchSettings.p2Car = csItem.objectId;
        }

        UnlockedItemSelected = (csItem.objectId == 0 || GameManager.Instance.PlayerData.openCarIds.Contains(csItem.objectId));
    }

    /// <summary>
    /// Each time the list becomes active, such as after a swap or in the OnEnable layout, its
    /// current item is pushed into matchSettings again. The item is built if it is not cached yet.
    /// </summary>
    void OnEnable() {
        ItemSelected(ObjectAtIndex(CurrentItem, true), this);
    }

    public override void ScrollUpdate() {
        base.ScrollUpdate();
    }

    private void Highlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(true);
        }
    }

    private void ResetAnimation()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
        }
    }

    private void UnHighlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(false);
        }
    }

    public void Refresh()
    {
        base.Refresh();

        // Returns to the random car; the list itself is not rebuilt.
        CurrentItem = 0;
    }
}
public class HelmetScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener {
    const bool HIDE_ACHIEVEMENT_HELMETS = false;

    [SerializeField]
    public GameObject scrollViewItemPrefab;
    [SerializeField]
    public int playerIndex = 1;
    [SerializeField]
    public GameObject highlightImageObj;

    /// <summary>
    /// Helmets in display order, with scroll index i mapped to _helmets[i - 1] and index 0 kept for
    /// random.
    /// </summary>
    private List<StaticDataObjects.Helmet> _helmets = new List<StaticDataObjects.Helmet>();
    private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
    private bool _unlockedItemSelected = true;

    public bool UnlockedItemSelected
    {
        get
        {
            return _unlockedItemSelected;
        }
        private set
        {
            _unlockedItemSelected = value;
        }
    }

    /// <summary>
    /// Appends every released helmet from the static data, sorts them and selects the random entry.
    /// </summary>
    public override void CreateList() {
        GameManager gman = GameManager.Instance;

        // Loop through all the helmets and add them to our list.
        foreach (StaticDataObjects.Helmet helmet in StaticDataObjects.Helmets) 
        {
            // Skip unreleased content.
            if (helmet.unlockedBy == Utils.UnlockedBy.Unreleased)
            {
                continue;
            }
            _helmets.Add(helmet);
        }

        // Sort by unlocked / id
        _helmets.Sort((StaticDataObjects.Helmet x, StaticDataObjects.Helmet y) => {
            bool xOpen = gman.PlayerData.openHelmetIds.Contains(x.id);
            bool yOpen = gman.PlayerData.openHelmetIds.Contains(y.id);

            if (xOpen && !yOpen) {
                return -1;
            } else if (!xOpen && yOpen) {
                return 1;
            } else {
                return x.id.CompareTo(y.id);
            }
        });

        // The extra slot is the random helmet at index 0.
        itemCount = _helmets.Count + 1;  
        listener = this;

        // Set the default helmet to random
        CurrentItem = 0;
    }

    /// <summary>
    /// Same cache pattern as the other lists, with the unlocked check on openHelmetIds.
    /// </summary>
    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache) {
        GameObject retObj;
        try {
            retObj = _itemCache[index];

            CarSelectionScrollViewItem item = retObj.GetComponent<CarSelectionScrollViewItem>();
            if (item.isLocked && GameManager.Instance.PlayerData.openHelmetIds.Contains(item.objectId)) {
                item.infobuttonObj.SetActive(false);
                item.nameObj.SetActive(true);
                item.imageObj.GetComponent<Image>().color = Color.white;
            }
        } catch (KeyNotFoundException) {
            retObj = null;
        }

        if (retObj == null && loadIfNotInCache) {
            retObj = CreateHelmetScrollViewItem(playerIndex == 1, index == 0 ? null : _helmets[index - 1]);
            _itemCache[index] = retObj;
        }

        return retObj;
    }

    public override void ObjectHidden(GameObject item) {
    }

    /// <summary>
    /// Builds either the random entry or one helmet item, picking sprites by colour. For example,
    /// helmet id 3 on blue loads the sprite key "helmet3Blue".
    /// </summary>
    private GameObject CreateHelmetScrollViewItem(bool isBlue, StaticDataObjects.Helmet helmet) 
    {
        StringBuilder sb = new StringBuilder();
        string name = string.Empty;
        List<Sprite> sprites = new List<Sprite>();
        bool hasButton = false;

        sb.Append("helmet");
        // Random option
        if (helmet == null) {
            string colour = "Blue";
            if (!isBlue) {
                colour = "Red";
            }
            // The random entry loads five sprites, helmet1 through helmet5 in the side's colour.
            // That gives it more than one sprite, which sets the multi-sprite flag in
            // CreateScrollViewItem.
            for (int count = 1; count < 6; count++) {
                sprites.Add(AssetManager.Instance.GetSprite("helmet" + count + colour));
            }

            name = LocalizationManager.Instance.GetString("random");
        } else {
            sb.Append(helmet.id);
            if (isBlue) {
                sb.Append("Blue");
            } else {
                sb.Append("Red");
            }
            sprites.Add(AssetManager.Instance.GetSprite(sb.ToString()));
            name = LocalizationManager.Instance.GetString(helmet.name);
            // Only a closed helmet that is unlocked by an achievement or a purchase gets the extra
            // button.
            if (!GameManager.Instance.PlayerData.openHelmetIds.Contains(helmet.id)) {
                if (helmet.unlockedBy == Utils.UnlockedBy.Achievement || helmet.unlockedBy == Utils.UnlockedBy.IAP) {
                    hasButton = true;
                }
            }
        }
        // The random entry is given id 0 so that it is never treated as locked.
        return CreateScrollViewItem(name, sprites.ToArray(), hasButton, helmet == null ? 0 : helmet.id, isBlue);
    }

    private GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue) {
        GameObject newItem = Instantiate(scrollViewItemPrefab);
        CarSelectionScrollViewItem selectButton = newItem.GetComponent<CarSelectionScrollViewItem>();
        
        // Id 0 (random) is never locked; any other helmet is locked unless it is in openHelmetIds.
        bool isLocked = (objectId != 0 && !GameManager.Instance.PlayerData.openHelmetIds.Contains(objectId));
        selectButton.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, isLocked, Utils.ItemType.Helmet, isBlue);
        selectButton.objectId = objectId;

        return newItem;
    }

    /// <summary>
    /// Writes the chosen helmet to the player slot given by playerIndex and records whether it is
    /// random or opened.
    /// </summary>
    public void ItemSelected(GameObject item, ScrollViewBehavior sender) {
        CarSelectionScrollViewItem csItem = item.GetComponent<CarSelectionScrollViewItem>();
        if (playerIndex == 1) {
            GameManager.Instance.matchSettings.p1Helmet = csItem.objectId;
        } else {
            GameManager.Instance.matchSettings.p2Helmet = csItem.objectId;
        }

        UnlockedItemSelected = (csItem.objectId == 0 || GameManager.Instance.PlayerData.openHelmetIds.Contains(csItem.objectId));
    }

    public override void ScrollUpdate() {
        base.ScrollUpdate();
    }

    private void Highlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(true);
        }
    }

    private void ResetAnimation()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
        }
    }

    private void UnHighlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(false);
        }
    }

    public void Refresh()
    {
        base.Refresh();

        // Returns to the random helmet without rebuilding the list.
        CurrentItem = 0;
    }
}
