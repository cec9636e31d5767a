/*
 * Fills this object with one text label per stadium mission. A mission with a hardcore version
 * gets a second label, prefixed with the localized "hardcore" word. Labels are cloned from
 * missionNameLabel as children, so the child count doubles as the list's content. Reload destroys
 * them and builds the list again from StadiumManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Serializer;
using System.Text;

public class DebugToolsMissionList : MonoBehaviour {
    
    public Text missionNameLabel;
	// Use this for initialization
	void Start () {
        // A reload before the first Start has already filled the list.
        if(transform.childCount == 0) {
            Load();
        }
	}

    void Load() {
        foreach(Serializer.MissionPoolType pool in GameManager.Instance.stadiumManager.availableStadiums) {
            foreach(Mission mission in GameManager.Instance.stadiumManager.GetStadiumMissions(pool).Values) {
                Text label = Instantiate(missionNameLabel, transform);
                label.text = LocalizationManager.Instance.GetString(mission.missionName);
                label.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);

                if(mission.hardcoreVersion != null) {
                    label = Instantiate(missionNameLabel, transform);
                    label.text = LocalizationManager.Instance.GetString("hardcore") + " " + LocalizationManager.Instance.GetString(mission.missionName);
                    label.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
                }
            }
        }
    }

    public void Reload() {
        foreach(Transform child in transform) {
            // Destroy takes effect at the end of the frame, so old labels stay children briefly
            // while Load adds the new ones.
            Destroy(child.gameObject);
        }

        Load();
    }
}
