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
        /// <summary>
        /// An AchievementManager.AchievementType or a counter of Serializer.Statistics, by name.
        /// </summary>
        public string counter;
        public int target;
        public string descriptionKey;

        public string GetLocalizedDescription()
        {
            return LocalizationManager.Instance.GetString(descriptionKey);
        }
    }

    public static List<Helmet> Helmets = new List<Helmet>();

    /// <summary>
    /// What unlocks each item of the content table that is unlocked by an achievement: its counter
    /// reaching the target.
    /// </summary>
    public static List<AchievementCondition> AchievementConditions = new List<AchievementCondition>
    {
        new AchievementCondition { itemTypeToBeUnlocked = Utils.ItemType.Helmet, itemToBeUnlockedID = 4, counter = "Headshots", target = 10, descriptionKey = "achievement_headshots" },
        new AchievementCondition { itemTypeToBeUnlocked = Utils.ItemType.Helmet, itemToBeUnlockedID = 5, counter = "ShareStats", target = 1, descriptionKey = "achievement_share_stats" }
    };

    /// <summary>
    /// Null for an item that no achievement unlocks.
    /// </summary>
    public static AchievementCondition GetAchievementConditionForItem(Utils.ItemType type, int id)
    {
        return AchievementConditions.Find(condition => condition.itemTypeToBeUnlocked == type && condition.itemToBeUnlockedID == id);
    }

    public static string GetLocalizationKeyForItem(Utils.ItemType type, int id)
    {
        ResourceManager resourceManager = GameManager.Instance.resourceManager;
        switch (type)
        {
            case Utils.ItemType.Car:
                return resourceManager.carContentInfo[id].localizationKey;
            case Utils.ItemType.Helmet:
                return resourceManager.helmetContentInfo[id].localizationKey;
            default:
                return resourceManager.levelContentInfo[id].localizationKey;
        }
    }
}
