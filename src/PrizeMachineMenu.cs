/*
 * Runs the prize machine screen, where a roll spends coins, draws a weighted random slot-machine
 * item, records it and plays a physics animation before a win popup appears. OnRollButtonOnClick
 * checks _isRunning, then calls HandlePrize to pick and save the prize and fill the popup, then
 * starts RollingAnimation. RollingAnimation hands _prize.rarity to a giftMovementAnimation box.
 * That box calls showPopup when its effect ends, and popUpAnimation shows and dismisses the popup
 * before clearing _isRunning, so a new roll is refused until the whole chain has run. The
 * weighting helper holds the pool for one draw and is rebuilt on every roll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PrizeMachineMenu : MenuScreenBase
{
    public GameObject prizeMachinePrefab;
    private GameObject _prizeMachine;
    private Transform _dropPoint;
    public GameObject gift;
    public GameObject giftTransition;
    public GameObject prizeCow;
    public GameObject rollButton;
    /// <summary>
    /// Only x and z are used; the machine's y comes from the camera's originalCameraHeight in
    /// Awake.
    /// </summary>
    private Vector3 _origin = new Vector3(1000f, 0f, 0f);
    private CameraMover _prizeMachineCamera;

    /// <summary>
    /// The pool for one draw. Items are split by rarity, and each rarity group weighs its count
    /// times a per-item weight. A draw picks a rarity by those group weights, then an item
    /// uniformly inside that group.
    /// </summary>
    private class weighting
    {
        public int commonTotal = 0;
        public int rareTotal = 0;
        public int legendaryTotal = 0;
        
        /// <summary>
        /// A single common item counts 15, rare 10 and legendary 5, so one common item is three
        /// times as likely as one legendary item before group sizes apply.
        /// </summary>
        private float commonWeight = 15f;
        private float rareWeight = 10f;
        private float legendaryWeight = 5f;
        
        private List<ContentInfo> commonEntries = new List<ContentInfo>();
        private List<ContentInfo> rareEntries = new List<ContentInfo>();
        private List<ContentInfo> legendaryEntries = new List<ContentInfo>();
        /// <summary>
        /// Each item lands in at most one list; rarities other than these three are not counted and
        /// can never be drawn.
        /// </summary>
        public void addToRarityGroup(ContentInfo item)
        {
            if (item.rarity == Rarity.Common)
            {
                commonTotal++;
                commonEntries.Add(item);
            }
            if (item.rarity == Rarity.Rare)
            {
                rareTotal++;
                rareEntries.Add(item);
            }
            if (item.rarity == Rarity.Legendary)
            {
                legendaryTotal++;
                legendaryEntries.Add(item);
            }
        }
        /// <summary>
        /// Returns the rarity's share of the total weight as a percentage. Example with 4 common, 2
        /// rare and 1 legendary: the weights are 60, 20 and 5, the sum is 85, so Common ≈ 70.6,
        /// Rare ≈ 23.5 and Legendary ≈ 5.9. A rarity outside the switch keeps the common weight set
        /// on the first line.
        /// </summary>
        public float getWeightedChance(Rarity rarity)
        {
            float rarityWeight = commonTotal * commonWeight;
            switch (rarity)
            {
                case Rarity.Common: rarityWeight = commonTotal * commonWeight; break;
                case Rarity.Rare: rarityWeight = rareTotal * rareWeight; break;
                case Rarity.Legendary: rarityWeight = legendaryTotal * legendaryWeight; break;
            }
            float sum = commonTotal * commonWeight + rareTotal * rareWeight + legendaryTotal * legendaryWeight;
            return rarityWeight / sum * 100;
        }
        public Rarity getWeightedRarity()
        {
            // The int overload of Random.Range gives a whole number from 0 to 99, which is stored
            // as a float.
            float value = Random.Range(0, 100);
            // The percentages are stacked into bands. With the example above, 0–70 gives Common,
            // 71–94 gives Rare, and 95–99 falls through to Legendary.
            if (value < getWeightedChance(Rarity.Common))
            {
                return Rarity.Common;
            }
            if (value >= getWeightedChance(Rarity.Common) && value < getWeightedChance(Rarity.Common) + getWeightedChance(Rarity.Rare))
            {
                return Rarity.Rare;
            }
            return Rarity.Legendary;
        }
        /// <summary>
        /// Picks the rarity first, then a uniform index within that rarity's list. Random.Range(0,
        /// Count) excludes Count, so the index stays in range whenever the list is not empty.
        /// </summary>
        public ContentInfo getWeightedRandomItem()
        {
            Rarity rarity = getWeightedRarity();
            if (rarity == Rarity.Common) {
                int rnd = Random.Range(0, commonEntries.Count);
                return commonEntries[rnd];
            }
            else if (rarity == Rarity.Rare) {
                int rnd = Random.Range(0, rareEntries.Count);
                return rareEntries[rnd];
            }
            else if (rarity == Rarity.Legendary) {
                int rnd = Random.Range(0, legendaryEntries.Count);
                return legendaryEntries[rnd];
            }
            return null;
        }
    }
    /// <summary>
    /// Replaced with a fresh instance at the start of each HandlePrize, so earlier rolls never add
    /// to the pool.
    /// </summary>
    private weighting weights = new weighting();
    private Popup _popup;
    
    private ContentInfo _prize;
    /// <summary>
    /// True from the moment a roll is accepted until popUpAnimation ends, or until the no-coins
    /// popup is set up; it blocks overlapping rolls.
    /// </summary>
    private bool _isRunning;

    protected override void Awake()
    {
        base.Awake();

        // Found by object name, so the scene needs an object called PrizeMachineCamera that
        // carries a CameraMover.
        _prizeMachineCamera = GameObject.Find("PrizeMachineCamera").GetComponent<CameraMover>();

        // The machine is placed away from the menu at x = 1000, at the camera's original height.
        _prizeMachine = Instantiate(prizeMachinePrefab, new Vector3(_origin.x, _prizeMachineCamera.originalCameraHeight, _origin.z), Quaternion.identity);
        // RollingAnimation spawns the gift and the occasional cow at this child transform.
        _dropPoint = _prizeMachine.transform.FindChild("SpawnPoint");
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The camera is shown while this screen is enabled; TransitionToPreviousScreen hides it
        // before handing back to the base class.
        _prizeMachineCamera.showCamera();
    }
    public override void TransitionToPreviousScreen()
    {
        _prizeMachineCamera.hideCamera();
        base.TransitionToPreviousScreen();
    }

    public void IapButtonOnClick() {
        MenuHandlerScript.TransitionToNextScreen(Utils.Menus.IAPShop);
    }

    /// <summary>
    /// Charges for the roll, builds the pool, draws and records the prize, saves, and fills the win
    /// popup without showing it; showPopup displays it later.
    /// </summary>
    private void HandlePrize()
    {
        GameManager gameManager = GameManager.Instance;
        weights = new weighting();

        // Coins are taken without a check here, because OnRollButtonOnClick calls this only after
        // confirming the balance covers PRIZE_MACHINE_COST.
        gameManager.PlayerData.coins -= Utils.GlobalConstants.PRIZE_MACHINE_COST;
        gameManager.PlayFlyingCoins(-Utils.GlobalConstants.PRIZE_MACHINE_COST);

        bool onlyDuplicateItems = false;
        // rand runs from 0 to 99, so values 0–24 give a 25% chance of drawing only from items the
        // player already owns.
        int rand = Random.Range(0, 100);
        if (rand < 25)
        {
            onlyDuplicateItems = true;
            print("!! Only randomizing from duplicates !!");
        }
        ContentInfo[] carContentArray = GameManager.Instance.resourceManager.carContentArray;
        ContentInfo[] helmetContentArray = GameManager.Instance.resourceManager.helmetContentArray;
        ContentInfo[] levelContentArray = GameManager.Instance.resourceManager.levelContentArray;

        // Each of the three loops adds only items unlocked by the slot machine. In normal mode all
        // of them join; in duplicates-only mode only those whose id is in the matching owned-id
        // list join.
        for (int i = 0; i < carContentArray.Length; i++)
        {
            ContentInfo item = carContentArray[i];
            if (item.unlockedBy == Utils.UnlockedBy.SlotMachine)
            {
                if (!onlyDuplicateItems)
                {
                    weights.addToRarityGroup(item);
                    continue;
                }
                if (gameManager.PlayerData.openCarIds.Contains(item.id))
                {
                    weights.addToRarityGroup(item);
                }
            }
        }
        for (int j = 0; j < helmetContentArray.Length; j++)
        {
            ContentInfo item = helmetContentArray[j];
            if (item.unlockedBy == Utils.UnlockedBy.SlotMachine)
            {
                if (!onlyDuplicateItems)
                {
                    weights.addToRarityGroup(item);
                    continue;
                }
                if (gameManager.PlayerData.openHelmetIds.Contains(item.id))
                {
                    weights.addToRarityGroup(item);
                }
            }
        }
        for (int k = 0; k < levelContentArray.Length; k++)
        {
            ContentInfo item = levelContentArray[k];
            if (item.unlockedBy == Utils.UnlockedBy.SlotMachine)
            {
                if (!onlyDuplicateItems)
                {
                    weights.addToRarityGroup(item);
                    continue;
                }
                if (gameManager.PlayerData.openLevelIds.Contains(item.id))
                {
                    weights.addToRarityGroup(item);
                }
            }
        }
        // In duplicates-only mode with no owned slot-machine items the pool is empty, so the draw
        // takes the whole pool instead.
        if (onlyDuplicateItems && weights.commonTotal + weights.rareTotal + weights.legendaryTotal == 0)
        {
            // Cleared so that the log below reports the mode that was actually used.
            onlyDuplicateItems = false;
            foreach (ContentInfo item in carContentArray.Concat(helmetContentArray).Concat(levelContentArray))
            {
                if (item.unlockedBy == Utils.UnlockedBy.SlotMachine)
                {
                    weights.addToRarityGroup(item);
                }
            }
        }
        // The drawn item is kept in _prize for CheckDuplicate, RollingAnimation and
        // popUpAnimation.
        _prize = weights.getWeightedRandomItem();

        print("Weighted random values");
        print(weights.commonTotal + " --- " + weights.getWeightedChance(Rarity.Common));
        print(weights.rareTotal + " --- " + weights.getWeightedChance(Rarity.Rare));
        print(weights.legendaryTotal + " --- " + weights.getWeightedChance(Rarity.Legendary));
        print("duplicates only: "+onlyDuplicateItems);
        print("prize " + _prize.LocalizedName + " - " + _prize.itemType);
        // Ownership is checked before adding, so an item the player already had is reported as a
        // duplicate and not added a second time.
        bool isDuplicate = CheckDuplicate(_prize);
        if (!isDuplicate)
        {
            gameManager.AddItemToPlayersCollection(_prize.itemType, _prize.id);
        }
        else
        {
            if (_prize.rarity == Rarity.Common || _prize.rarity == Rarity.Rare || _prize.rarity == Rarity.Legendary)
            {
            }
        }
        // The coin deduction and any new item are saved together, once, after the draw.
        gameManager.SaveGame();

        // The popup is filled here but shown only later, when the gift animation calls showPopup.
        _popup = MenuHandlerScript.GetPopup(Utils.Popups.WinPopup);

        string itemName = LocalizationManager.Instance.GetString(_prize.localizationKey);
        // The title joins the rarity and item type enum names as text, for example "you won Rare
        // Car".
        string title = "you won " + _prize.rarity + " " + _prize.itemType;
        if (isDuplicate) {
            itemName = itemName + " (duplicate)";
        }

        // The close button only hides the popup; popUpAnimation also dismisses it on a timer.
        Popup.BtnDelegate sharedDelegate = new Popup.BtnDelegate(delegate()
        {
            _popup.Hide();
        });

        Sprite itemSprite = new Sprite();

        if (_prize.itemType == Utils.ItemType.Car){
        }
        if (_prize.itemType == Utils.ItemType.Level)
        {
        }
        if (_prize.itemType == Utils.ItemType.Helmet) { 
        }

        _popup.Init(title,
                    itemName,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    itemSprite,
                    Vector2.zero,
                    sharedDelegate,
                    null);
    }
    /// <summary>
    /// Reports whether the player already owns the item. The type comes from the _prize field and
    /// the id from the argument; these match because both callers pass _prize. Types other than
    /// Car, Helmet and Level return false.
    /// </summary>
    private bool CheckDuplicate(ContentInfo prize)
    {
        GameManager gameManager = GameManager.Instance;
        if (_prize.itemType == Utils.ItemType.Car)
        {
            if (gameManager.PlayerData.openCarIds.Contains(prize.id))
            {
                return true;
            }
        }
        else if (_prize.itemType == Utils.ItemType.Helmet)
        {
            if (gameManager.PlayerData.openHelmetIds.Contains(prize.id))
            {
                return true;
            }
        }
        else if (_prize.itemType == Utils.ItemType.Level &&
                 gameManager.PlayerData.openLevelIds.Contains(prize.id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Jitters the machine by one step per frame in the pattern +i, +i, −i, −i. The x offsets run
    /// 1.5, 3, 1.5, 0, returning to the start every fourth frame. It never ends by itself;
    /// RollingAnimation stops it.
    /// </summary>
    private IEnumerator ShakeHead(){
        float intensity = 1.5f;
        while (true)
        {
            _prizeMachine.transform.position += new Vector3 (intensity,0,0);
            yield return null;
            _prizeMachine.transform.position += new Vector3 (intensity,0,0);
            yield return null;
            _prizeMachine.transform.position += new Vector3 (-intensity,0,0);
            yield return null;
            _prizeMachine.transform.position += new Vector3 (-intensity,0,0);
            yield return null;
        }
    }

    /// <summary>
    /// Plays the roll: eight physics kicks inside the machine, a gift drop, a rare cow drop, and
    /// finally the hand-off to a giftMovementAnimation box that carries the prize rarity.
    /// </summary>
    private IEnumerator RollingAnimation()
    {
        int shakes = 8;
        float maxDistance = 40f;
        float power = 300f;
        int layerToShake = 0;

        // Both positions are saved so they can be restored after the shake, which may be stopped
        // mid-cycle with an offset still applied.
        Vector3 machinePosition = _prizeMachine.transform.position;
        Vector3 buttonPosition = rollButton.transform.position;

        Coroutine shake = StartCoroutine(ShakeHead());
        while (shakes > 0) {
			Vector3 center = _prizeMachine.transform.position;
            // Each kick is centred 40 units below the machine and shifted sideways by −125 to 124,
            // since Random.Range(0, 250) gives 0–249.
            center.y -= 40;
            center.x += -125 + Random.Range(0,125+125);
            shakes--;
            // layerToShake flips before it is used, so the first kick hits layer 22, the next hits
            // layer 23, and they keep alternating.
            layerToShake = 1 - layerToShake;

			// Bodies in range on the chosen layer get an impulse of mass × 300 pointing away from
			// the centre, so heavy and light bodies gain the same speed.
			Collider2D[] colliders = Physics2D.OverlapCircleAll(center, maxDistance);
			foreach (Collider2D coll in colliders) {
				Rigidbody2D body = coll.gameObject.GetComponent<Rigidbody2D>();
				if (body != null && coll.gameObject.layer == 23-layerToShake){
                    Vector2 force = (center - coll.transform.position);
					force = force.normalized;
					body.AddForce ( -force * body.mass * power, ForceMode2D.Impulse);
				}
			}
			// Eight kicks 0.15 s apart take 1.2 s in total.
			yield return new WaitForSeconds(0.15f);
		}
        StopCoroutine(shake);

        _prizeMachine.transform.position = machinePosition;
        rollButton.transform.position = buttonPosition;

		yield return new WaitForSeconds(0.5f);
        // The gift is made a child of the machine and pushed downward with a random sideways part
        // and a random spin, both scaled by its mass.
        var box = Instantiate(gift, _dropPoint.position, Quaternion.identity);

        box.transform.SetParent(_prizeMachine.transform);
		Rigidbody2D boxBody = box.GetComponent<Rigidbody2D>();
		boxBody.AddForce(new Vector2(Random.Range(-2000f,2000f),-12000) * boxBody.mass);
		boxBody.AddTorque(Random.Range(-8000f,8000f) * boxBody.mass);

        yield return new WaitForSeconds(0.4f);
        
        // Random.Range(0, 100) gives 0–99, so values 0–6 give a 7% chance of a cow.
        if (Random.Range(0, 100) < 7) {
			var cow = Instantiate(prizeCow, _dropPoint.position, Quaternion.identity);
			cow.transform.SetParent(_prizeMachine.transform);
			// The cow's force and torque go to the body on its first child, not on the root
			// object.
			Rigidbody2D cowBody = cow.transform.GetChild(0).GetComponent<Rigidbody2D>();
			cowBody.AddForce(new Vector2(Random.Range(-6000f,6000f),-6000) * cowBody.mass);
			cowBody.AddTorque(Random.Range(-5000f,5000f) * cowBody.mass);
        }


		yield return new WaitForSeconds(0.4f);
		
        // Destroy takes effect at the end of the frame, so the next line can still read the box's
        // position to place the transition box.
        Destroy(box);
        GameObject transitionBox = Instantiate(giftTransition, box.transform.position, Quaternion.identity);
        // The box flies to the machine position, and when its effect finishes it calls showPopup
        // on this menu.
        transitionBox.GetComponent<giftMovementAnimation>().InitializeBox(this, _prizeMachine.transform.position, _prize.rarity);
    }

    public void showPopup()
    {
        StartCoroutine(popUpAnimation());
    }
    /// <summary>
    /// A timed sequence: wait 1 s, show the popup, wait 2.5 s, dismiss it, wait 0.5 s, then clear
    /// _isRunning. Rolling stays locked for about 4 s after the box finishes.
    /// </summary>
    public IEnumerator popUpAnimation()
    {
        yield return new WaitForSeconds(1f);
        MenuHandlerScript.ShowPopup(_popup);
		yield return new WaitForSeconds(2.5f);
		MenuHandlerScript.PopupDismissed(_popup);
        
        yield return new WaitForSeconds(0.5f);
        bool isDuplicate = CheckDuplicate(_prize);
        if (isDuplicate)
        {
            if (_prize.itemType == Utils.ItemType.Car){
            }
            if (_prize.itemType == Utils.ItemType.Helmet){
            }
            if (_prize.itemType == Utils.ItemType.Level){
            }
        }
        else
        {
            if (_prize.itemType == Utils.ItemType.Car){
            }
            if (_prize.itemType == Utils.ItemType.Helmet){
            }
            if (_prize.itemType == Utils.ItemType.Level){
            }
        }
        _isRunning = false;
    }

    public void OnRollButtonOnClick()
    {
        // Clicks are ignored while a roll is in progress.
        if (_isRunning)
        {
            return;
        }
        _isRunning = true;
        GameManager gameManager = GameManager.Instance;
        // With too few coins, the no-coins popup is shown and the lock is released at once,
        // because no animation will run to clear it.
        if (gameManager.PlayerData.coins < Utils.GlobalConstants.PRIZE_MACHINE_COST)
        {
            var popup = MenuHandlerScript.GetPopup(Utils.Popups.NoCoins);

            var buttonDelegate = new Popup.BtnDelegate(() => {
                popup.Hide();
            });
            var iapButtonDelegate = new Popup.BtnDelegate(() => {
                popup.Hide();
                // The shop button looks for a MenuHandler among the parents and does nothing if
                // none is found.
                var menuHandler = GetComponentInParent<MenuHandler>();
                if(menuHandler != null) {
                    menuHandler.TransitionToNextScreen(Utils.Menus.IAPShop);
                }
            });

            var message = LocalizationManager.Instance.GetString("not_enough_coins");
            popup.Init(message,message,string.Empty,string.Empty, string.Empty, null, Vector2.zero, buttonDelegate, iapButtonDelegate);
            MenuHandlerScript.ShowPopup(popup);
            _isRunning = false;

        } else
        {
            // HandlePrize must run first, because it sets _prize, which RollingAnimation reads at
            // its end.
            HandlePrize();
            StartCoroutine(RollingAnimation());
        }
    }
}
