using System;
using UnityEngine;

/// <summary>
/// Runs a match: rounds, points and the match's end. It sits on the GameObject named
/// Loader.SCENE_MANAGER_NAME.
/// </summary>
public class BaseScene : MonoBehaviour
{
    public static event Action<GameStateEvent> GameStateChanged;
    /// <summary>
    /// The player who got the point (0 for a tie), that player's new score and whether it won the
    /// match.
    /// </summary>
    public static event Action<int, int, bool> PlayerScored;
    public static event Action<CarBehavior> CarAdded;
    public static event Action<CarBehavior> CarRemoved;

    /// <summary>
    /// True from a round's end until the next round starts.
    /// </summary>
    public bool roundOver;
    /// <summary>
    /// The arena of the match.
    /// </summary>
    public Arena mapScript;

    public bool LevelMirrored { get; protected set; }

    /// <summary>
    /// The points needed to win the match.
    /// </summary>
    public int MatchLength { get; protected set; }

    public void StartGame()
    {
        throw new NotImplementedException("Classic match");
    }

    public void Pause()
    {
        Time.timeScale = 0f;
    }

    public void Unpause()
    {
        Time.timeScale = 1f;
    }

    public void Retry()
    {
        throw new NotImplementedException("Classic match");
    }

    public void Back()
    {
        throw new NotImplementedException("Classic match");
    }

    /// <summary>
    /// The helmet of that player's car was hit.
    /// </summary>
    public void HelmetHit(int player, bool aIControlled, GameObject helmet)
    {
        throw new NotImplementedException("Classic match");
    }

    public void PlayReplay()
    {
        SingletonBase<GameManager>.Instance.EveryplayManager.PlayLastRecording();
    }

    public void OnClickWinPrizesSlider()
    {
        throw new NotImplementedException("Shop and prize machine");
    }
}
