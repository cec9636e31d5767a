/*
 * A tab page that stores its id and shows or hides its GameObject when toggled.
 */
using UnityEngine;

public class TabView : MonoBehaviour
{
	int _tabID;


	public void InitTabView(int tabID)
	{
		_tabID = tabID;
	}


	public void SetTabViewActive(bool active)
	{
		gameObject.SetActive (active);
	}
}
