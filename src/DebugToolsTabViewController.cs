/*
 * Tracks tab pages and tab buttons by DebugToolsTabID and shows one tab at a time. At Start it
 * registers the children it finds, hides every tab but defaultTab and highlights only the default
 * button. ChangeTab later hides the current pair and shows the requested one. AddTab, AddButton
 * and HasTab rely on the dictionaries that Start creates.
 */
using System.Collections.Generic;
using UnityEngine;
using QuameLio;


public class DebugToolsTabViewController : MonoBehaviour {
    [SerializeField]
    public DebugToolsTabID defaultTab;
    /// <summary>
    /// Filled at Start; calling AddTab or HasTab before Start would meet null.
    /// </summary>
    private Dictionary<DebugToolsTabID, DebugToolsTab> _tabs;
    private Dictionary<DebugToolsTabID, DebugToolsTabButton> _tabButtons;
    
    private DebugToolsTabID _currentTab;

    void Start() {
        if(_tabs == null) {
            _tabs = new Dictionary<DebugToolsTabID, DebugToolsTab>();
        }

        if(_tabButtons == null) {
            _tabButtons = new Dictionary<DebugToolsTabID, DebugToolsTabButton>();
        }

        // GetComponentsInChildren skips inactive objects by default, so tabs or buttons already
        // disabled here are not registered.
        DebugToolsTab[] allTabs = GetComponentsInChildren<DebugToolsTab>();
        DebugToolsTabButton[] allButtons = GetComponentsInChildren<DebugToolsTabButton>();
        Debug.Log("Tab count " + allTabs.Length);
        Debug.Log("tab buttons count " + allButtons.Length);

        for(int i = 0; i < allTabs.Length; ++i) {
            DebugToolsTab curTab = allTabs[i];
            AddTab(curTab.tabID, curTab);

            if(curTab.tabID != defaultTab) {
                curTab.SetTabActive(false);
            } else {
                _currentTab = curTab.tabID;
            }
        }

        for(int i = 0; i < allButtons.Length; ++i) {
            DebugToolsTabButton curTabButton = allButtons[i];
            AddButton(curTabButton.id, curTabButton);

            if(curTabButton.id != defaultTab) {
                curTabButton.SetTabButtonActive(false);
            } else {
                curTabButton.SetTabButtonActive(true);
            }
        }
    }

    public void AddTab(DebugToolsTabID tabID, DebugToolsTab tabGameObject) {
        // A duplicate id is logged and the first registration is kept.
        if(_tabs.ContainsKey(tabID)) {
            Debug.LogError("ERROR! Debug Tools View already contains tab with id " + tabID);
        } else {
            _tabs.Add(tabID, tabGameObject);
        }
    }

    public void AddButton(DebugToolsTabID buttonID, DebugToolsTabButton button) {
        if(_tabButtons.ContainsKey(buttonID)) {
            Debug.LogError("ERROR! Debug Tools View already contains tab button with id " + buttonID);
        } else {
            _tabButtons.Add(buttonID, button);
        }
    }

    public bool HasTab(DebugToolsTabID tabID) {
        return _tabs.ContainsKey(tabID);
    }

    public void ChangeTab(DebugToolsTabID tabID) {
        // Both a tab and a button must be registered for the id; otherwise nothing changes beyond
        // the logged error.
        if(_tabs.ContainsKey(tabID) && _tabButtons.ContainsKey(tabID)) {
            // The current id is unregistered when no tab matched defaultTab at Start.
            if(_tabs.ContainsKey(_currentTab)) _tabs[_currentTab].SetTabActive(false);
            if(_tabButtons.ContainsKey(_currentTab)) _tabButtons[_currentTab].SetTabButtonActive(false);

            // Set before showing, so the next call hides this pair.
            _currentTab = tabID;
            _tabs[_currentTab].SetTabActive(true);
            _tabButtons[_currentTab].SetTabButtonActive(true);
        } else {
            Debug.LogError("ERROR! tab or tab button not found!");
        }

        
    }
}
