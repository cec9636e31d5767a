using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Creates a new asset named "theme" from the Unity Create menu.
/// </summary>
[CreateAssetMenu(fileName = "theme", menuName = "Mission Generator Data", order = 99)]
public class RandomMissionData : ScriptableObject
{
    public List<LevelID> levelpool;
    public List<HelmetID> helmetpool;
    public List<CarID> carpool;
    public int carDifficulty;
    public Serializer.MissionPoolType theme;
    public Utils.MissionGeneratorTags[] tags;
    public string[] collectableLayouts;
    public bool[] collectablesSpawnInOrder;
    public string collectableObject;
    public string poolname = string.Empty;

	public RandomMissionData()
	{
	}

    /// <summary>
    /// Returns true on the first match, so duplicate tags make no difference. An empty array gives
    /// false, and a null array throws.
    /// </summary>
    public bool hasTag(Utils.MissionGeneratorTags wantedTag)
    {
        foreach (Utils.MissionGeneratorTags missiontag in this.tags)
        {
            if (missiontag == wantedTag)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each entry is cast to its underlying int and boxed into a non-generic ArrayList, in the same
    /// order as levelpool. A null pool throws rather than returning an empty list.
    /// </summary>
    public ArrayList intLevelpool()
    {
        ArrayList arrayList = new ArrayList();
        foreach (LevelID current in this.levelpool)
        {
            arrayList.Add((int)current);
        }
        return arrayList;
    }

    public ArrayList intHelmetpool()
    {
        ArrayList arrayList = new ArrayList();
        foreach (LevelID current2 in this.helmetpool)
        {
            arrayList.Add((int)current2);
        }
        return arrayList;
    }

    public ArrayList intCarpool()
    {
        ArrayList arrayList = new ArrayList();
        foreach (LevelID current2 in this.carpool)
        {
            arrayList.Add((int)current2);
        }
        return arrayList;
    }
}
