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

    public void SetAchievementValue(AchievementType achievementType, int value)
    {
        throw new System.NotImplementedException("Content and achievements");
    }
}
