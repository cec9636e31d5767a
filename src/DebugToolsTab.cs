/*
 * Tab page whose visibility the tab controller switches by tabID.
 */
using QuameLio;
using UnityEngine;

public class DebugToolsTab : MonoBehaviour {
    public DebugToolsTabID tabID;

    public void SetTabActive(bool active) {
        gameObject.SetActive(active);
    }
}
