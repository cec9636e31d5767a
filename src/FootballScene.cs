/// <summary>
/// A match won by scoring goals; MatchLength is the goals to win.
/// </summary>
public class FootballScene : BaseScene
{
    public override void StartGame()
    {
        GameManager gman = GameManager.Instance;
        gman.footballScore1 = 0;
        gman.footballScore2 = 0;
        base.StartGame();
        // The ball hidden by the last game's winning goal comes back.
        FindObjectOfType<ScoreCounter>().RespawnBall();
    }

    /// <summary>
    /// ScoreCounter has already counted the goal in GameManager's football scores.
    /// </summary>
    public void GoalScored(int player)
    {
        GameManager gman = GameManager.Instance;
        int score = player == 1 ? gman.footballScore1 : gman.footballScore2;
        PointScored(player, score, score >= MatchLength);
    }

    /// <summary>
    /// Counts towards the current mission's end conditions, if a mission is being played.
    /// </summary>
    public void IncreaseMissionEndCondition(Serializer.Mission.EndConditionType type, int value)
    {
        Serializer.Mission mission = GameManager.Instance.currentMission;
        if (mission != null && mission.active)
        {
            mission.IncreaseConditionTypeBy(type, value);
        }
    }
}
