using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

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

    // The points to win when the round settings do not set them.
    private const int DefaultMatchLength = 5;
    private const float NextRoundDelay = 2f;

    /// <summary>
    /// True from a round's end until the next round starts, and before the first one.
    /// </summary>
    public bool roundOver = true;
    /// <summary>
    /// The arena of the match.
    /// </summary>
    public Arena mapScript;

    private Serializer.RoundSettings _roundSettings;
    private CarBehavior[] _carPrefabs = new CarBehavior[2];
    private int[] _helmetIds = new int[2];
    private bool[] _aIControlled = new bool[2];
    private List<CarBehavior> _cars = new List<CarBehavior>();
    private int[] _scores = new int[3];
    private List<int> _hitPlayers = new List<int>();
    private float _roundStartTime;
    private float _gameStartTime;
    private float _suddenDeathTimer;

    public bool LevelMirrored { get; protected set; }

    /// <summary>
    /// The points needed to win the match.
    /// </summary>
    public int MatchLength { get; protected set; }

    private void Awake()
    {
        GameManager gman = GameManager.Instance;
        Serializer.Mission mission = gman.currentMission;
        _roundSettings = (mission != null && mission.active && mission.roundSettingsOverride != null) ? mission.roundSettingsOverride : new Serializer.RoundSettings(gman.matchSettings.gameMode);
        MatchLength = _roundSettings.scoreToEndGame > 0 ? _roundSettings.scoreToEndGame : DefaultMatchLength;
        Physics2D.gravity = new Vector2(0f, _roundSettings.gravity);
        LevelMirrored = gman.randomMirrorMatchesOn && Random.Range(0, 2) == 1;
        // The menus set demo mode on for their background match; a played match turns it off.
        gman.matchSettings.demoMode = false;
    }

    /// <summary>
    /// Sets the car, the helmet and the driver of player 1 or 2; each round spawns the car anew.
    /// </summary>
    public void AddPlayer(int player, CarBehavior carPrefab, int helmetId, bool aIControlled)
    {
        _carPrefabs[player - 1] = carPrefab;
        _helmetIds[player - 1] = helmetId;
        _aIControlled[player - 1] = aIControlled;
    }

    public virtual void StartGame()
    {
        StopAllCoroutines();
        Unpause();
        _scores = new int[3];
        _gameStartTime = Time.time;
        if (GameStateChanged != null)
        {
            GameStateChanged(GameStateEvent.GameStarted);
        }
        GameManager.Instance.EveryplayManager.StartRecording();
        StartRound();
    }

    private void StartRound()
    {
        RemoveCars();
        _hitPlayers.Clear();
        // Retracting sudden deaths were sent back when the round ended; the others start over here.
        if (!_roundSettings.suddenDeathRetracts)
        {
            mapScript.ResetSuddenDeath();
        }
        _suddenDeathTimer = SuddenDeathTime();
        SpawnCar(1);
        SpawnCar(2);
        roundOver = false;
        _roundStartTime = Time.time;
        if (GameStateChanged != null)
        {
            GameStateChanged(GameStateEvent.RoundStarted);
        }
    }

    private void SpawnCar(int player)
    {
        Vector3 position = player == 1 ? mapScript.SpawnPositionP1 : mapScript.SpawnPositionP2;
        // A spawn point still taken by a sudden death gives way to the nearest free one.
        List<Vector3> freePositions = mapScript.GetFreeSpawnPositions();
        if (!freePositions.Contains(position) && freePositions.Count > 0)
        {
            Vector3 spawnPoint = position;
            position = freePositions[0];
            foreach (Vector3 free in freePositions)
            {
                if (Vector3.Distance(free, spawnPoint) < Vector3.Distance(position, spawnPoint))
                {
                    position = free;
                }
            }
        }
        CarBehavior car = Instantiate(_carPrefabs[player - 1], position, Quaternion.identity);
        car.SetPlayer(player);
        car.AIControlled = _aIControlled[player - 1];

        // Player 2 faces player 1: its parts are mirrored.
        if (player == 2)
        {
            foreach (Transform part in car.transform)
            {
                part.localPosition = new Vector3(-part.localPosition.x, part.localPosition.y, part.localPosition.z);
                part.localScale = new Vector3(-part.localScale.x, part.localScale.y, part.localScale.z);
            }
        }

        HelmetBehavior helmet = car.GetComponentInChildren<HelmetBehavior>();
        helmet.helmetID = _helmetIds[player - 1];
        helmet.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Helmets/helmet" + helmet.helmetID);

        if (car.AIControlled && this is FootballScene)
        {
            car.SetController(new AIFootballController(car.gameObject, _cars, mapScript.GetLevelType()));
        }
        else if (car.AIControlled)
        {
            car.SetController(new AIController(car.gameObject, _cars, mapScript.GetLevelType()));
        }
        else
        {
            car.SetController(new HumanController(player));
        }

        _cars.Add(car);
        if (CarAdded != null)
        {
            CarAdded(car);
        }
    }

    private void RemoveCars()
    {
        foreach (CarBehavior car in _cars)
        {
            if (CarRemoved != null)
            {
                CarRemoved(car);
            }
            Destroy(car.gameObject);
        }
        _cars.Clear();
    }

    private float SuddenDeathTime()
    {
        return _roundSettings.overrideSuddenDeathTime ? _roundSettings.suddenDeathTime : mapScript.suddenDeathTime;
    }

    /// <summary>
    /// Ends a round won by time once it has lasted winTime. Counts the round's sudden-death time
    /// down; the arena starts each sudden death when its time has come. Where the round settings
    /// reset them, they go back after suddenDeathResetTime more seconds and the count starts over.
    /// </summary>
    protected virtual void Update()
    {
        if (roundOver)
        {
            return;
        }

        // Time up: playerToWinByTime wins the round as if the other player's helmet had been hit.
        if (_roundSettings.winByTime && _hitPlayers.Count == 0 && Time.time - _roundStartTime >= _roundSettings.winTime)
        {
            _hitPlayers.Add(_roundSettings.playerToWinByTime == 1 ? 2 : 1);
            StartCoroutine(EndRound());
        }

        if (!_roundSettings.suddenDeathEnabled)
        {
            return;
        }

        _suddenDeathTimer -= Time.deltaTime;
        mapScript.TryActivateSuddenDeath(_suddenDeathTimer);

        if (_roundSettings.suddenDeathResets && _suddenDeathTimer <= -_roundSettings.suddenDeathResetTime)
        {
            if (_roundSettings.suddenDeathRetracts)
            {
                mapScript.RetractSuddenDeath(_roundSettings.fastRetractEnabled);
            }
            else
            {
                mapScript.ResetSuddenDeath();
            }
            _suddenDeathTimer = SuddenDeathTime();
        }
    }

    public void Pause()
    {
        Time.timeScale = 0f;
        GameManager.Instance.EveryplayManager.PauseRecording(true);
    }

    public void Unpause()
    {
        Time.timeScale = 1f;
        GameManager.Instance.EveryplayManager.PauseRecording(false);
    }

    /// <summary>
    /// Resets the match; nothing runs until StartGame.
    /// </summary>
    public void Retry()
    {
        StopAllCoroutines();
        RemoveCars();
        roundOver = true;
    }

    public void Back()
    {
        Unpause();
        GameManager.Instance.activeScene = Utils.Scenes.Menu;
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// The helmet of that player's car was hit.
    /// </summary>
    public void HelmetHit(int player, bool aIControlled, GameObject helmet)
    {
        // In King of the Hill each opponent knocked out counts for player 1 and another one comes;
        // only player 1's helmet ends the round.
        if (player == 2 && GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Koth)
        {
            StartCoroutine(NextOpponent(helmet.GetComponentInParent<CarBehavior>()));
            return;
        }
        _hitPlayers.Add(player);
        if (_hitPlayers.Count == 1)
        {
            StartCoroutine(EndRound());
        }
    }

    private IEnumerator EndRound()
    {
        // Hits in the same frame as the first count in this round too, so two helmets hit at
        // once make a tie.
        yield return new WaitForEndOfFrame();
        roundOver = true;
        GameManager gman = GameManager.Instance;
        gman.secondsSurvided = (int)(Time.time - _roundStartTime);
        bool koth = gman.matchSettings.gameMode == Utils.GameMode.Koth;

        if (_roundSettings.suddenDeathRetracts)
        {
            mapScript.RetractSuddenDeath(_roundSettings.fastRetractEnabled);
        }
        else
        {
            mapScript.StopSuddenDeath();
        }

        int player = 0;
        int score = 0;
        bool playerWon = false;
        if (_hitPlayers.Count == 1 && !koth)
        {
            player = _hitPlayers[0] == 1 ? 2 : 1;
            score = ++_scores[player];
            playerWon = score >= MatchLength;
            if (player == 1)
            {
                CountHelmetSmashed();
            }
        }
        // A King of the Hill game against the clock goes to the time's winner, or is lost with
        // player 1's helmet.
        else if (_hitPlayers.Count == 1 && _roundSettings.winByTime)
        {
            player = _hitPlayers[0] == 1 ? 2 : 1;
            playerWon = true;
        }
        AdvanceMission(player, playerWon);

        // The replay carries the score of each point.
        EveryplayMetadata metadata = gman.EveryplayManager.metadata;
        if (koth)
        {
            metadata.kothScore = _scores[1];
        }
        else
        {
            metadata.blueStars = _scores[1];
            metadata.redStars = _scores[2];
        }

        if (PlayerScored != null && !koth)
        {
            PlayerScored(player, score, playerWon);
        }
        if (GameStateChanged != null)
        {
            GameStateChanged(GameStateEvent.RoundEnded);
        }

        // A King of the Hill game is one round.
        if (playerWon || koth)
        {
            TagGameEnd(player);
            if (GameStateChanged != null)
            {
                GameStateChanged(GameStateEvent.GameEnded);
            }
            GameManager.Instance.EveryplayManager.StopRecording(NextRoundDelay);
            yield break;
        }

        yield return new WaitForSeconds(NextRoundDelay);
        StartRound();
    }

    private IEnumerator NextOpponent(CarBehavior opponent)
    {
        int score = ++_scores[1];
        CountHelmetSmashed();
        GameManager.Instance.EveryplayManager.metadata.kothScore = score;
        if (PlayerScored != null)
        {
            PlayerScored(1, score, false);
        }
        yield return new WaitForSeconds(NextRoundDelay);
        if (roundOver)
        {
            yield break;
        }
        _cars.Remove(opponent);
        if (CarRemoved != null)
        {
            CarRemoved(opponent);
        }
        Destroy(opponent.gameObject);
        SpawnCar(2);
    }

    /// <summary>
    /// Raises PlayerScored and, when the player won, ends the game; for scenes that count points
    /// of their own.
    /// </summary>
    protected void PointScored(int player, int score, bool playerWon)
    {
        if (PlayerScored != null)
        {
            PlayerScored(player, score, playerWon);
        }
        if (playerWon)
        {
            roundOver = true;
            TagGameEnd(player);
            if (GameStateChanged != null)
            {
                GameStateChanged(GameStateEvent.GameEnded);
            }
            GameManager.Instance.EveryplayManager.StopRecording(NextRoundDelay);
        }
    }

    /// <summary>
    /// Tags the replay with the game's winner (0 for none) and its length in seconds, and counts
    /// the game in the player's statistics.
    /// </summary>
    private void TagGameEnd(int winner)
    {
        GameManager gman = GameManager.Instance;
        EveryplayMetadata metadata = gman.EveryplayManager.metadata;
        metadata.winner = winner;
        metadata.gameTime = (int)(Time.time - _gameStartTime);

        // As HelmetBehavior's counters, not in demo mode and not when the computer drives both cars.
        Serializer.Statistics stats = gman.PlayerData.statistics;
        if (gman.matchSettings.demoMode || metadata.humanPlayers == 0)
        {
            return;
        }
        stats.TotalPlayTimeHours += (Time.time - _gameStartTime) / 3600f;
        CountCar(stats.CarsPlayed, metadata.car1Id);
        if (gman.matchSettings.gameMode == Utils.GameMode.Koth)
        {
            stats.KotAverageScore = (stats.KotAverageScore * stats.GamesPlayed1PKot + _scores[1]) / ++stats.GamesPlayed1PKot;
        }
        else if (metadata.humanPlayers == 2)
        {
            stats.GamesPlayed2PScore++;
        }
        else
        {
            stats.GamesPlayed1PScore++;
            if (winner == 1)
            {
                stats.GamesWon1PScore++;
                // Flawless: the computer got no point.
                if ((this is FootballScene ? gman.footballScore2 : _scores[2]) == 0)
                {
                    stats.FlawlessVictories++;
                }
            }
            else if (winner == 2)
            {
                CountCar(stats.CarsLostTo, metadata.car2Id);
            }
        }
    }

    private static void CountCar(Serializer.SerializableDictionary<int, int> counts, int carId)
    {
        int count;
        counts.TryGetValue(carId, out count);
        counts[carId] = count + 1;
    }

    /// <summary>
    /// Player 1 smashed the computer's helmet.
    /// </summary>
    private static void CountHelmetSmashed()
    {
        GameManager gman = GameManager.Instance;
        if (!gman.matchSettings.demoMode && !gman.matchSettings.p1AIOn && gman.matchSettings.p2AIOn)
        {
            gman.PlayerData.statistics.HelmetSmashed++;
        }
    }

    public void PlayReplay()
    {
        GameManager.Instance.EveryplayManager.PlayLastRecording();
    }

    /// <summary>
    /// Leaves the match for the menu, which opens on the prize machine.
    /// </summary>
    public void OnClickWinPrizesSlider()
    {
        GameManager.Instance.menuToOpen = Utils.Menus.PrizeMachine;
        Back();
    }

    /// <summary>
    /// Counts a round won or lost by player 1, and a game won or lost, towards the current
    /// mission; a tie counts for nothing.
    /// </summary>
    private void AdvanceMission(int player, bool playerWon)
    {
        Serializer.Mission mission = GameManager.Instance.currentMission;
        if (mission == null || !mission.active || player == 0)
        {
            return;
        }
        if (player == 1)
        {
            mission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.WinRounds, 1);
            mission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.SmashHelmets, 1);
            if (playerWon)
            {
                mission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.WinGames, 1);
            }
        }
        else
        {
            mission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.LoseRounds, 1);
            if (playerWon)
            {
                mission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.LoseGames, 1);
            }
        }
    }
}
