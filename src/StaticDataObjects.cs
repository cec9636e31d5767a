using System;
using System.Collections.Generic;

/// <summary>
/// Fixed game data: the helmets and the achievement conditions that unlock items.
/// </summary>
public static class StaticDataObjects
{
    [Serializable]
    public class Helmet
    {
        public int id;
        public string name;
        public Utils.UnlockedBy unlockedBy;
    }

    /// <summary>
    /// An item unlocked by an achievement, queued for its popup in the player's save.
    /// </summary>
    [Serializable]
    public class AchievementItem
    {
        public Utils.ItemType type;
        public int id;
    }

    [Serializable]
    public class AchievementCondition
    {
        public Utils.ItemType itemTypeToBeUnlocked;
        public int itemToBeUnlockedID;

        public string GetLocalizedDescription()
        {
            throw new NotImplementedException("Content and achievements");
        }
    }

    public static List<Helmet> Helmets = new List<Helmet>();

    public static AchievementCondition GetAchievementConditionForItem(Utils.ItemType type, int id)
    {
        throw new NotImplementedException("Content and achievements");
    }

    public static string GetLocalizationKeyForItem(Utils.ItemType type, int id)
    {
        throw new NotImplementedException("Content and achievements");
    }
}
