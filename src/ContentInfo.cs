/*
 * Serializable record of one car, helmet or arena; lookups select entries by unlockedBy, and
 * LocalizedName fetches localizationKey from the LocalizationManager.
 */
using System;

/// <summary>
/// One car, helmet or arena as the menus list it.
/// </summary>
[Serializable]
public class ContentInfo
{
    public static class ContentUnlockType
    {
        /// <summary>
        /// Zero is the default of an unset enum field, and the debug tools' AllContentIds skips
        /// entries with this unlock type.
        /// </summary>
        public const Utils.UnlockedBy NoValue = (Utils.UnlockedBy)0;
    }

    public int id;
    public Utils.ItemType itemType;
    public string nameKey;
    public string localizationKey;
    public Rarity rarity;
    public Utils.LevelTheme theme;
    public Utils.UnlockedBy unlockedBy;
    public bool allowedInKothMode;

    public string LocalizedName
    {
        get
        {
            return LocalizationManager.Instance.GetString(localizationKey);
        }
    }
}
