public class AchievementManager
{
    public enum AchievementType
    {
        ShootSelf,
        HitByMine,
        HitByUfo,
        ShareClips,
        ShareStats,
        WinCarsFromCasino,
        WinHelmetsFromCasino,
        WinArenasFromCasino,
        WinItemsFromCasino
    }

    /// <summary>
    /// Progress is kept in the preferences, one key an achievement, e.g. "AchievementShareStats".
    /// </summary>
    public void SetAchievementValue(AchievementType achievementType, int value)
    {
        UnityEngine.PlayerPrefs.SetInt("Achievement" + achievementType, value);
    }

    /// <summary>
    /// A condition counts an achievement's progress or one of the player's statistics.
    /// </summary>
    public bool IsConditionMet(StaticDataObjects.AchievementCondition condition)
    {
        AchievementType achievementType;
        float value;
        if (System.Enum.TryParse(condition.counter, out achievementType))
        {
            value = UnityEngine.PlayerPrefs.GetInt("Achievement" + achievementType);
        }
        else
        {
            Serializer.Statistics statistics = GameManager.Instance.PlayerData.statistics;
            value = System.Convert.ToSingle(typeof(Serializer.Statistics).GetProperty(condition.counter).GetValue(statistics, null));
        }
        return value >= condition.target;
    }
}
