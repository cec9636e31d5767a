/// <summary>
/// A match won by scoring goals; MatchLength is the goals to win.
/// </summary>
public class FootballScene : BaseScene
{
    public void GoalScored(int player)
    {
        throw new System.NotImplementedException("King of the Hill and Football");
    }

    /// <summary>
    /// Counts towards the current mission's end conditions, if a mission is being played.
    /// </summary>
    public void IncreaseMissionEndCondition(Serializer.Mission.EndConditionType type, int value)
    {
        Serializer.Mission mission = SingletonBase<GameManager>.Instance.currentMission;
        if (mission != null && mission.active)
        {
            mission.IncreaseConditionTypeBy(type, value);
        }
    }
}
