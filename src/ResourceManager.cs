using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The content tables of the game: cars, helmets, arenas and missions.
/// </summary>
public class ResourceManager
{
    public Dictionary<int, ContentInfo> carContentInfo = new Dictionary<int, ContentInfo>();
    public Dictionary<int, ContentInfo> helmetContentInfo = new Dictionary<int, ContentInfo>();
    public Dictionary<int, ContentInfo> levelContentInfo = new Dictionary<int, ContentInfo>();
    public ContentInfo[] carContentArray = new ContentInfo[0];
    public ContentInfo[] helmetContentArray = new ContentInfo[0];
    public ContentInfo[] levelContentArray = new ContentInfo[0];

    public int StadiumMissionCount
    {
        get
        {
            throw new System.NotImplementedException("Missions");
        }
    }

    public CarBehavior GetCar(int id)
    {
        throw new System.NotImplementedException("Content and achievements");
    }

    public Sprite GetCarThumb(int id)
    {
        throw new System.NotImplementedException("Content and achievements");
    }

    public Sprite GetHelmetThumb(int id)
    {
        throw new System.NotImplementedException("Content and achievements");
    }

    public Sprite GetLevelThumb(int id)
    {
        throw new System.NotImplementedException("Content and achievements");
    }

    public Sprite GetItemThumb(Utils.ItemType itemType, int id)
    {
        throw new System.NotImplementedException("Content and achievements");
    }

    public Serializer.Mission GetMission(int id)
    {
        throw new System.NotImplementedException("Missions");
    }
}
