using System;
using System.Collections.Generic;
using QuameLio;
using Serializer;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of the debug tools panel. It writes the tester's changes straight into the player's data,
/// and ApplyChanges saves them and reloads the menu.
/// </summary>
public class DebugToolsBehaviour : SingletonBase<DebugToolsBehaviour>
{
	/// <summary>
	/// Raised after a bulk change, so every row reads the player's data again. A single change does
	/// not raise it, since the rows answer it by writing their state back through
	/// AddContentToPlayer and RemoveContentFromPlayer.
	/// </summary>
	public event Action OnDebugToolsRefreshed;

	public void AddContentToPlayer(DebugToolsContentItemType debugToolsItemType, int id)
	{
		SetContentOwned(debugToolsItemType, id, true);
	}

	public void RemoveContentFromPlayer(DebugToolsContentItemType debugToolsItemType, int id)
	{
		SetContentOwned(debugToolsItemType, id, false);
	}

	public void AddAllContentItems(DebugToolsContentItemType itemType)
	{
		foreach (int id in AllContentIds(itemType))
		{
			SetContentOwned(itemType, id, true);
		}
		if (OnDebugToolsRefreshed != null)
		{
			OnDebugToolsRefreshed();
		}
	}

	public void RemoveAllContentItems(DebugToolsContentItemType itemType)
	{
		foreach (int id in AllContentIds(itemType))
		{
			SetContentOwned(itemType, id, false);
		}
		if (OnDebugToolsRefreshed != null)
		{
			OnDebugToolsRefreshed();
		}
	}

	public void ApplyChanges()
	{
		GameManager.Instance.SaveGame();
		SceneManager.LoadScene("Menu");
	}

	/// <summary>
	/// Rebuilds the lists of every tab, shown or hidden, whose texts were read once in the old
	/// language.
	/// </summary>
	public void ReloadContentTabs()
	{
		// Every row is rebuilt below and subscribes again; the destroyed ones must not hear the event.
		OnDebugToolsRefreshed = null;
		foreach (DebugToolsScrollView scrollView in GetComponentsInChildren<DebugToolsScrollView>(true))
		{
			scrollView.Reload();
		}
		foreach (DebugToolsMissionList missionList in GetComponentsInChildren<DebugToolsMissionList>(true))
		{
			missionList.Reload();
		}
		foreach (DebugToolsMissionPoolList missionPoolList in GetComponentsInChildren<DebugToolsMissionPoolList>(true))
		{
			missionPoolList.Reload();
		}
	}

	private void SetContentOwned(DebugToolsContentItemType itemType, int id, bool owned)
	{
		PlayerDataObject playerData = GameManager.Instance.PlayerData;
		switch (itemType)
		{
			case DebugToolsContentItemType.CAR:
				SetMember(playerData.openCarIds, id, owned);
				break;
			case DebugToolsContentItemType.HELMET:
				SetMember(playerData.openHelmetIds, id, owned);
				break;
			case DebugToolsContentItemType.LEVEL:
				SetMember(playerData.openLevelIds, id, owned);
				break;
			case DebugToolsContentItemType.MISSION:
				// A hardcore mission is finished in the pool of its base mission.
				foreach (MissionPool pool in playerData.missionPools)
				{
					if (pool.missions.Exists(m => m.id == id || (m.hardcoreVersion != null && m.hardcoreVersion.id == id)))
					{
						SetMember(pool.finishedMissionIds, id, owned);
					}
				}
				break;
		}
	}

	private static void SetMember(HashSet<int> ids, int id, bool member)
	{
		if (member)
		{
			ids.Add(id);
		}
		else
		{
			ids.Remove(id);
		}
	}

	private List<int> AllContentIds(DebugToolsContentItemType itemType)
	{
		GameManager gman = GameManager.Instance;
		List<int> ids = new List<int>();
		ContentInfo[] contentInfos = new ContentInfo[0];
		switch (itemType)
		{
			case DebugToolsContentItemType.CAR:
				contentInfos = gman.resourceManager.carContentArray;
				break;
			case DebugToolsContentItemType.HELMET:
				contentInfos = gman.resourceManager.helmetContentArray;
				break;
			case DebugToolsContentItemType.LEVEL:
				contentInfos = gman.resourceManager.levelContentArray;
				break;
			case DebugToolsContentItemType.MISSION:
				foreach (MissionPool pool in gman.PlayerData.missionPools)
				{
					foreach (Mission mission in pool.missions)
					{
						ids.Add(mission.id);
						if (mission.hardcoreVersion != null)
						{
							ids.Add(mission.hardcoreVersion.id);
						}
					}
				}
				break;
		}
		// Entries with no unlock type have no row in the lists, so they are left alone.
		foreach (ContentInfo info in contentInfos)
		{
			if (info.unlockedBy != ContentInfo.ContentUnlockType.NoValue)
			{
				ids.Add(info.id);
			}
		}
		return ids;
	}
}
