/*
 * Fills a scroll content object with rows cloned from scrollItemPrefab. The rows are cars, helmets
 * or levels from the resource manager, or every stadium mission plus its hardcore version. Each
 * row's DebugToolsContentButton is initialised with its item. The rows are tracked in
 * referencesToListObjects so Reload can destroy them and populate again. The content height is set
 * up front from contentItemHeight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuameLio;

public class DebugToolsScrollView : MonoBehaviour {
    public int contentItemHeight = 100;
    public DebugToolsContentItemType itemType;
    public GameObject scrollItemPrefab;
    /// <summary>
    /// Holds the rows created by either populate method; a non-empty list means Start has nothing
    /// to do.
    /// </summary>
    private List<GameObject> referencesToListObjects = new List<GameObject>();

	// Use this for initialization
	void Start () {
        Debug.Log("Start at DebugToolsScrollView");
        // A reload before the first Start has already filled the list.
        if(referencesToListObjects.Count > 0) {
            return;
        }
        if(itemType != DebugToolsContentItemType.MISSION) {
            PopulateWithContentItems();
        } else {
            PopulateWithMissions();
        }
	}

    void PopulateWithContentItems() {
        Utils.ItemType debugToolItemType = Utils.ItemType.Car;
        RectTransform rt = GetComponent<RectTransform>();

        // Stays empty for a type the switch doesn't handle, giving zero height and no rows.
        ContentInfo[] contentInfos = new ContentInfo[0];

        switch(itemType) {
            case DebugToolsContentItemType.CAR:
                contentInfos = GameManager.Instance.resourceManager.carContentArray;
                debugToolItemType = Utils.ItemType.Car;
                break;
            case DebugToolsContentItemType.HELMET:
                contentInfos = GameManager.Instance.resourceManager.helmetContentArray;
                debugToolItemType = Utils.ItemType.Helmet;
                break;
            case DebugToolsContentItemType.LEVEL:
                contentInfos = GameManager.Instance.resourceManager.levelContentArray;
                debugToolItemType = Utils.ItemType.Level;
                break;
        }

        // Height counts every entry, including those skipped below: 12 entries at 100 give 1200.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, contentItemHeight * contentInfos.Length);
        // Sorts the array in place by ascending id so rows appear in id order.
        Array.Sort(contentInfos, delegate(ContentInfo a, ContentInfo b) {
            if(a.id == b.id) {
                return 0;
            } else if(a.id < b.id) {
                return -1;
            } else {
                return 1;
            }
        });
        for(int i = 0; i < contentInfos.Length; ++i) {
            // Entries whose unlock type is NoValue get no row.
            if(contentInfos[i].unlockedBy != ContentInfo.ContentUnlockType.NoValue) {
                GameObject item = Instantiate(scrollItemPrefab, Vector3.zero, Quaternion.identity, transform);

                // Passing true includes inactive children, so the button is found even if its
                // object starts disabled.
                item.GetComponentInChildren<DebugToolsContentButton>(true).InitContentButton(contentInfos[i], debugToolItemType);
                referencesToListObjects.Add(item);
            }
        }

        
    }

    void PopulateWithMissions() {
        RectTransform rt = GetComponent<RectTransform>();

        // Reserves two rows per mission to leave room for a possible hardcore row: 10 missions at
        // 100 give 2000.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, contentItemHeight * GameManager.Instance.resourceManager.StadiumMissionCount * 2);

        foreach(Serializer.MissionPoolType stadiumType in GameManager.Instance.stadiumManager.availableStadiums) {
            foreach(Serializer.Mission mission in GameManager.Instance.stadiumManager.GetStadiumMissions(stadiumType).Values) {
                GameObject item = Instantiate(scrollItemPrefab, Vector3.zero, Quaternion.identity, transform);

                item.GetComponentInChildren<DebugToolsContentButton>(true).InitContentButton(mission);
                referencesToListObjects.Add(item);

                if(mission.hardcoreVersion != null) {
                    GameObject hcItem = Instantiate(scrollItemPrefab, Vector3.zero, Quaternion.identity, transform);
                    hcItem.GetComponentInChildren<DebugToolsContentButton>(true).InitContentButton(mission.hardcoreVersion);
                    referencesToListObjects.Add(hcItem);
                }
            }
        }
    }

    public void Reload() {
        foreach(GameObject go in referencesToListObjects) {
            Destroy(go);
        }

        // Cleared after destroying, so Start's guard and later reloads see only the new rows.
        referencesToListObjects.Clear();

        if(itemType != DebugToolsContentItemType.MISSION) {
            PopulateWithContentItems();
        } else {
            PopulateWithMissions();
        }
    }

}
