/*
 * Builds two number selectors from the template for each player mission pool: one sets how many
 * missions are completed, the other how many hardcore missions are unlocked. Each selector's
 * button events get delegates that write straight into the pool after the selector's own handlers
 * have moved Value. Reload destroys the rows and rebuilds them from PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Serializer;

public class DebugToolsMissionPoolList : MonoBehaviour {

    public DebugToolsNumberSelector template;
	// Use this for initialization
	void Start () {
        // A reload before the first Start has already filled the list.
        if(transform.childCount == 0) {
            Load();
        }
	}

    void Load() {
        foreach(MissionPool missionPool in GameManager.Instance.PlayerData.missionPools) {
            // A per-iteration copy, so each row's delegates capture their own pool.
            MissionPool curPool = missionPool;
            DebugToolsNumberSelector item = Instantiate(template, transform);
            item.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            item.LabelText = LocalizationManager.Instance.GetString(curPool.nameKey);
            // Bounds are set before Value, since the Value setter clamps against whatever bounds
            // are current.
            item.MinValue = 0;
            item.MaxValue = curPool.missions.Count;
            item.Value = curPool.missionsCompleted;
            // Value has already been raised here: with 2 completed, Up gives Value 3, marks
            // missions[2] finished and unlocks 4.
            item.UpOnClick.AddListener( delegate { curPool.missionsCompleted = item.Value; curPool.finishedMissionIds.Add(curPool.missions[item.Value - 1].id); curPool.missionsUnlocked = item.Value + 1; } );
            // Runs after the selector's own Down handler has lowered Value, so Value indexes the
            // mission that was just un-finished.
            item.DownOnClick.AddListener( delegate { curPool.missionsCompleted = item.Value; curPool.finishedMissionIds.Remove(curPool.missions[item.Value].id); curPool.missionsUnlocked = item.Value + 1; } );
            item.CloseAllOnClick.AddListener( delegate { item.Value = 0; curPool.missionsCompleted = item.Value; curPool.finishedMissionIds.Clear(); curPool.missionsUnlocked = 1; } );
            // Unlike Up, this sets missionsUnlocked to the count itself rather than count plus
            // one, and adds only ids not already listed.
            item.OpenAllOnClick.AddListener( delegate { item.Value = item.MaxValue; curPool.missionsCompleted = item.Value; curPool.missionsUnlocked = item.Value; foreach(Mission m in curPool.missions) { if(! curPool.finishedMissionIds.Contains(m.id)) { curPool.finishedMissionIds.Add(m.id); } } } );

            DebugToolsNumberSelector hcItem = Instantiate(template, transform);
            hcItem.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            hcItem.LabelText = LocalizationManager.Instance.GetString("hardcore") + " " + LocalizationManager.Instance.GetString(curPool.nameKey);
            // The hardcore range runs from 1 to the pool size, so this counter never drops below
            // one unlocked.
            hcItem.MinValue = 1;
            hcItem.MaxValue = curPool.missions.Count;
            hcItem.Value = curPool.hardcoreMissionsUnlocked;
            hcItem.UpOnClick.AddListener( delegate { curPool.hardcoreMissionsUnlocked = hcItem.Value; } );
            hcItem.DownOnClick.AddListener( delegate { curPool.hardcoreMissionsUnlocked = hcItem.Value; } );
            hcItem.OpenAllOnClick.AddListener( delegate { curPool.hardcoreMissionsUnlocked = hcItem.MaxValue; hcItem.Value = hcItem.MaxValue; } );
            hcItem.CloseAllOnClick.AddListener( delegate { curPool.hardcoreMissionsUnlocked = hcItem.MinValue; hcItem.Value = hcItem.MinValue; } );
        }
    }

    
    public void Reload() {
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }

        Load();
    }

}
