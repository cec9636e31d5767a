/*
 * Holds one mission theme's settings as a Unity asset: pools of level, helmet and car IDs, a car
 * difficulty, tags and collectable layout options. Its methods only read these fields, testing tag
 * membership or copying an enum pool into a new ArrayList of ints.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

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
    /// Scans tags linearly and returns at the first match; an empty array yields false.
    /// </summary>
    public bool hasTag(Utils.MissionGeneratorTags wantedTag)
    {
        foreach (Utils.MissionGeneratorTags missiontag in tags)
        {
            if (missiontag == wantedTag)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each call builds a fresh list of boxed ints in pool order, keeping duplicates, so callers
    /// can remove entries without touching the asset; two LevelIDs of value 3 give [3, 3].
    /// </summary>
    public ArrayList intLevelpool()
    {
        ArrayList arrayList = new ArrayList();
        foreach (LevelID level in levelpool)
        {
            arrayList.Add((int)level);
        }
        return arrayList;
    }

    /// <summary>
    /// Same conversion as intLevelpool, over helmetpool.
    /// </summary>
    public ArrayList intHelmetpool()
    {
        ArrayList arrayList = new ArrayList();
        foreach (HelmetID helmet in helmetpool)
        {
            arrayList.Add((int)helmet);
        }
        return arrayList;
    }

    /// <summary>
    /// Same conversion as intLevelpool, over carpool.
    /// </summary>
    public ArrayList intCarpool()
    {
        ArrayList arrayList = new ArrayList();
        foreach (CarID car in carpool)
        {
            arrayList.Add((int)car);
        }
        return arrayList;
    }
}
