/*
 * Shows the current mission pool as cards on a ring scroller and serves as that ring's own
 * listener. CreateMissionList rebuilds only when the game manager's current pool changes: it loads
 * the card prefab named by the pool, drops cached cards and child objects, and derives the ring
 * spacing and scroll limits. ObjectAtIndex creates cards lazily and caches them by index. On every
 * call it rebinds the card to the normal or hardcore mission and its lock state, as
 * hardcoreMissionsOn decides. Selecting a card highlights it, makes it GameManager's current
 * mission and enables the play button only for an unlocked real mission. On enable the ring jumps
 * to the newest unlocked mission, or to a just-completed mission and then on to the next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Serializer;

public class MissionRingView : RingViewBehavior, RingViewBehavior.Listener
{
    public int maxVisibleItems;
    public GameObject scrollViewItemPrefab;
    public GameObject comingSoonItemPrefab;
    public Button playMissionButton;
    /// <summary>
    /// Static flag that unlocks every card; CreateMissionList forces it back to false outside debug
    /// builds.
    /// </summary>
    public static bool ALL_MISSIONS_OPEN = false;

    /// <summary>
    /// Card objects keyed by mission index; cleared whenever the card objects are destroyed, so it
    /// never points at destroyed cards.
    /// </summary>
    private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
    /// <summary>
    /// The pool currently shown; it is compared by reference so that the same pool is not rebuilt
    /// again.
    /// </summary>
    private Serializer.MissionPool _pool;
    /// <summary>
    /// The highlighted card; ItemSelected ignores a selection of this same object.
    /// </summary>
    private GameObject _currentObject;
    private const bool SHOW_COMING_SOON_CARD = false;
    /// <summary>
    /// False shows normal missions and true shows their hardcore versions. It is reset on a pool
    /// change and set by SetPositionToLatestMission when the completed mission is a hardcore
    /// version.
    /// </summary>
    public bool hardcoreMissionsOn = false;

    public CoinUpdater   keyUpdater;

    public void OnEnable()
    {
        // The list must be built before positioning, because positioning reads _pool.
        CreateMissionList();
        AfterStart();
    }

    void CreateMissionList()
    {
        // When the pool is unchanged, the cached cards and the current hardcore mode are both
        // kept.
        if (GameManager.Instance.CurrentMissionPool == _pool)
            return;
        
        hardcoreMissionsOn = false;

        _pool = GameManager.Instance.CurrentMissionPool;

        // The card prefab is picked per pool by path, "Menus/Card" followed by the pool's
        // cardName.
        scrollViewItemPrefab = (GameObject)Resources.Load("Menus/Card" + _pool.cardName);

        itemCount = _pool.missions.Count;

        if (itemCount > maxVisibleItems)
            visibleItemCount = maxVisibleItems;
        else
            visibleItemCount = itemCount;
        
        _itemCache.Clear();

        // Removes every card made for the previous pool so that its cards are not mixed into the
        // new ring.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        if (!Debug.isDebugBuild)
            ALL_MISSIONS_OPEN = false;

        // Spacing is the sine of one slot's angle times the ring radius; with 8 visible items and
        // ringWidth 1000 this gives sin(π/4)·500 ≈ 353.6.
        _distanceBetweenItems = Mathf.Sin(2 * Mathf.PI / visibleItemCount) * (ringWidth / 2);

        _springLength = _distanceBetweenItems * 0.7f;
        // With 10 missions and spacing 100, the full length is 900, the scroll range runs from 70
        // to 970, and the 70 is spring overshoot at each end.
        _fullScrollingLength = (itemCount - 1) * _distanceBetweenItems;

        _scrollMinPosition = _springLength;
        _scrollMaxPosition = _fullScrollingLength + _springLength;

        // Half of the visible slots times the spacing; with 8 visible and spacing 100, items
        // within 400 count as visible.
        _distanceItemVisible = visibleItemCount / 2f * _distanceBetweenItems;
    }

    public override void AfterStart()
    {
        SetPositionToLatestMission();
    }

    public override void CreateList()
    {
        CreateMissionList();

        // Registering itself routes the ring's selection callbacks to ItemSelected below.
        listener = this;
    }

    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache)
    {
        GameObject item;

        try
        {
            // A missing index throws KeyNotFoundException, which is turned into null here.
            item = _itemCache[index];
        }
        catch (KeyNotFoundException)
        {
            item = null;
        }
        if (item == null && loadIfNotInCache)
        {
            // CreateMissionItem returns null past the last mission, and that slot gets a
            // coming-soon card instead.
            item = CreateMissionItem(index);

            if (item == null)
            {
                item = CreateComingSoonCard();
            }

            _itemCache[index] = item;
        }

        // The card is rebound on every fetch, so switching hardcoreMissionsOn updates cached cards
        // without creating them again.
        if ( item != null && hardcoreMissionsOn)
        {
            MissionItem missionItem = item.GetComponent<MissionItem>();
            missionItem.mission = _pool.missions[index].hardcoreVersion;
            // With hardcoreMissionsUnlocked at 3, indexes 0 to 2 are open and index 3 onward is
            // locked, unless ALL_MISSIONS_OPEN is set.
            missionItem.locked = ( index >= _pool.hardcoreMissionsUnlocked && !ALL_MISSIONS_OPEN );
			// The card bases and sprites are swapped only when the card prefab has both references
			// set.
			if ( missionItem.normalCardBase != null && missionItem.hcCardBase != null )
			{
				missionItem.normalCardBase.SetActive(false);
				missionItem.hcCardBase.SetActive(true);
			}

			if ( missionItem.hcGiftBaseSprite != null && missionItem.giftBase != null )
			{
				missionItem.giftBase.GetComponent<Image>().sprite = missionItem.hcGiftBaseSprite;
			}

			if ( missionItem.hcKeyBaseSprite != null && missionItem.keyBase != null )
			{
				missionItem.keyBase.GetComponent<Image>().sprite = missionItem.hcKeyBaseSprite;
			}

            missionItem.ResetCardInfo();
        }
        else if (item != null && hardcoreMissionsOn == false)
        {
            MissionItem missionItem = item.GetComponent<MissionItem>();
            missionItem.mission = _pool.missions[index];
            // The normal lock uses missionsUnlocked, so normal and hardcore progress are counted
            // separately.
            missionItem.locked = ( index >= _pool.missionsUnlocked && !ALL_MISSIONS_OPEN );
			if ( missionItem.normalCardBase != null && missionItem.hcCardBase != null )
			{
				missionItem.normalCardBase.SetActive(true);
				missionItem.hcCardBase.SetActive(false);
			}
			if ( missionItem.normalGiftBaseSprite != null && missionItem.giftBase != null )
			{
				missionItem.giftBase.GetComponent<Image>().sprite = missionItem.normalGiftBaseSprite;
			}

			if ( missionItem.normalKeyBaseSprite != null && missionItem.keyBase != null )
			{
				missionItem.keyBase.GetComponent<Image>().sprite = missionItem.normalKeyBaseSprite;
			}

            missionItem.ResetCardInfo();
        }
        return item;
    }

    /// <summary>
    /// Hidden cards are neither destroyed nor removed from the cache; they are reused when they
    /// become visible again.
    /// </summary>
    public override void ObjectHidden(GameObject item)
    {

    }

    /// <summary>
    /// A placeholder card with no mission; with mission null, ItemSelected keeps the play button
    /// disabled.
    /// </summary>
    private GameObject CreateComingSoonCard()
    {
        GameObject comingSoonCardObject = Instantiate(comingSoonItemPrefab);
        MissionItem comingSoonMissionItem = comingSoonCardObject.GetComponent<MissionItem>();
        comingSoonMissionItem.mission = null;
        comingSoonMissionItem.ResetCardInfo();
        comingSoonMissionItem.staticContent = true;
        comingSoonMissionItem.playMissionButton = playMissionButton;
        return comingSoonCardObject;
    }

    private GameObject CreateMissionItem(int index)
    {
        // Returning null for an index beyond the mission list tells ObjectAtIndex to use a
        // coming-soon card.
        if (_pool.missions.Count <= index)
        {
            return null;
        }

        GameObject itemObject = Instantiate(scrollViewItemPrefab);
        MissionItem missionItem = itemObject.GetComponent<MissionItem>();
        missionItem.id = index;
        missionItem.mission = _pool.missions[index];
        missionItem.locked = (index >= _pool.missionsUnlocked && !ALL_MISSIONS_OPEN);
        missionItem.ResetCardInfo();

        if (missionItem.indexText != null)
        {
            // The label is 1-based, so index 0 shows "1".
            missionItem.indexText.text = (index + 1).ToString();
        }

        missionItem.playMissionButton = playMissionButton;
        return itemObject;
    }

    public void ItemSelected(GameObject item, RingViewBehavior sender)
    {
        // Selecting the card that is already current is ignored, so the highlight and the sound do
        // not repeat.
        if (item == _currentObject)
            return;
        
        if (_currentObject != null)
        {
            _currentObject.GetComponent<MissionItem>().Highlight(false);
        }

        MissionItem missionItem = item.GetComponent<MissionItem>();
        missionItem.Highlight(true);
        GameManager.Instance.currentMission = missionItem.mission;

        _currentObject = item;
        // Both branches play the same sound; only whether the play button can be pressed differs.
        if (missionItem.mission != null && !missionItem.locked)
        {
            playMissionButton.interactable = true;
            AudioManager.Instance.FXPlayOneShot("Wheel of fortune_ver2.1");
        }
        else
        {
            playMissionButton.interactable = false;
            AudioManager.Instance.FXPlayOneShot("Wheel of fortune_ver2.1");
        }
    }

    private void SetPositionToLatestMission()
    {
        GameManager game = GameManager.Instance;

        // With no current mission, or one whose id is above 20000, the view falls back to the
        // pool's first mission.
        if (game.currentMission == null)
        {
            game.currentMission = _pool.missions[0];
        }

        if ( game.currentMission.id > 20000 )
        {
            game.currentMission = _pool.missions[0];
        }

        // The completion path runs only when the current mission belongs to this pool and is
        // already completed.
        if(game.currentMission != null && game.currentMission.poolId == _pool.id && game.currentMission.completed) 
        {
            int index = 0;
            // The index is found by matching either a normal mission's id or its hardcore
            // version's id; a hardcore match also switches the view into hardcore mode.
            foreach(Mission m in _pool.missions)
            {
                if(m.id == game.currentMission.id)
                    break;

                if ( m.hardcoreVersion != null && m.hardcoreVersion.id == game.currentMission.id )
                {
                    hardcoreMissionsOn = true;
                    break;
                }
                index++;
            }

            _previousItem = -1;
            CurrentItem = index;
            // Delay before the ring moves on to the next mission; it grows from 1.5 to 3 seconds
            // when the key reward animation plays.
            float time = 1.5f;

            // Reward key animation
            if(game.currentMission.firstCompletion)
            {
                MissionItem mi = ObjectAtIndex(index, true).GetComponent<MissionItem>();
                keyUpdater.runGetAnimation(mi.key.GetComponent<RectTransform>().position);
                time = 3f;
            }

            // Teaser of next mission
            int nextIndex = index + 1;
            // After the last mission the teaser wraps around to the first card.
            if (nextIndex >= _pool.missions.Count )
                nextIndex = 0;			
            GoToItemAfterTime(nextIndex, 0.4f, time);
        }
        else
        {
            // With 5 missions unlocked the ring opens at index 4; when the unlocked count exceeds
            // the list length it opens at index 0.
            int latestIndex = _pool.missionsUnlocked - 1;
            if ( _pool.missionsUnlocked > _pool.missions.Count )
                latestIndex = 0;

            _previousItem = -1;
            CurrentItem = latestIndex;
        }

    }

    public void RefreshCards()
    {
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        _itemCache.Clear();
        
        _previousItem = -1;
        // Places the ring one card before the newest unlocked mission; with 5 unlocked this is
        // index 3.
        CurrentItem = _pool.missionsUnlocked - 2;
    }

    public void RefreshCardsWithoutMovingToBeginning()
    {
        _previousItem = -1;
        // Clearing the current card keeps the next ItemSelected from being ignored as a repeat of
        // the same object.
        _currentObject = null;
        CurrentItem = CurrentItem;

        // This relies on the CurrentItem assignment above having selected a card through
        // ItemSelected, which sets _currentObject again.
        MissionItem missionItem = _currentObject.GetComponent<MissionItem>();
        if (missionItem.mission != null && !missionItem.locked)
        {
            playMissionButton.interactable = true;
        }
        else
        {
            playMissionButton.interactable = false;
        }

    }

    public void MoveToLastOpenMission()
    {
		// The target uses the unlocked count that matches the mode shown, hardcore or normal.
		if ( hardcoreMissionsOn == false )
		{
            GoToItem(_pool.missionsUnlocked - 1, 1f);
		}
		else
		{
            GoToItem(_pool.hardcoreMissionsUnlocked - 1, 1f);
		}
    }
}
