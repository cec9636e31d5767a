using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct TabEntry
{
	public TabButton tabButton;
	public TabView tabView;

	public TabEntry(TabView tabView, TabButton tabButton)
	{
		this.tabButton = tabButton;
		this.tabView = tabView;
	}
}

/// <summary>
/// Pairs child TabViews and TabButtons by name without their suffix. The key is the view's index
/// among children.
/// </summary>
public class TabController : MonoBehaviour
{
	Dictionary<int,TabEntry> _tabs;
	int _activeTab;
	public int defaultTab = 1; // from editor, setup which tab is opened at the start. Note: editor value starts with 1

	private void Awake()
	{
		_tabs = new Dictionary<int, TabEntry> ();
	}

	private void Start()
	{
		TabView[] views = GetComponentsInChildren<TabView> ();
		TabButton[] buttons = GetComponentsInChildren<TabButton> ();

		Debug.Log ("Tab count " + views.Length);
		Debug.Log ("tab buttons count " + buttons.Length);
			
		// Clamp value to correct one
		defaultTab = Mathf.Clamp (defaultTab, 1, views.Length);

		for (int i = 0; i < views.Length; i++)
		{
			TabView view = views[i];
			string viewName = view.name.Replace ("TabView", string.Empty);
			bool tabFound = false;

			// Every matching button pairs with the view, so a second match would make _tabs.Add
			// throw on the duplicate key.
			for (int j = 0; j < buttons.Length; j++)
			{
				TabButton button = buttons[j];
				// For example, "ShopTabView" and "ShopTabButton" both reduce to "Shop".
				string buttonName = buttons[j].name.Replace ("TabButton", string.Empty);
				// check if there is matching tab button for the tab view
				if (viewName.Equals (buttonName))
				{
					TabEntry entry = new TabEntry (view, button);
					
					view.InitTabView (i);
					button.InitTabButton (i);
					_tabs.Add (i, entry);
					tabFound = true;

					// setup view to funciton
					if (i + 1 != defaultTab) // matching default tab - 1
					{
						view.SetTabViewActive (false);
						button.ToggleTabButton (false);
					}
					else
						_activeTab = i;
				}
			}

			if (!tabFound)
				Debug.LogError ("ERROR! Tab view for " + viewName + " coudn't be created! Check tab view controller has both tab button and tab view with a same name!");
		}
	}

	/// <summary>
	/// Changes tab to defined key value
	/// </summary>
	/// <param name="tabKey">ID tab to be changed</param>
	public void ChangeTab(int tabKey)
	{
		// The current tab is switched off before the new one is switched on, so choosing the
		// active tab again still leaves it shown.
		if (_tabs.ContainsKey (tabKey))
		{
			// toggle off current
			TabEntry prev = _tabs[_activeTab];
			prev.tabView.SetTabViewActive (false);
			prev.tabButton.ToggleTabButton (false);

			// toggle on new
			_activeTab = tabKey;
			TabEntry current = _tabs[_activeTab];
			current.tabView.SetTabViewActive (true);
			current.tabButton.ToggleTabButton (true);
		}
		else
			Debug.LogError ("ERROR! tab or tab button not found!");
	}
}
