/*
 * Counts football goals. ScoreForPlayer updates GameManager's scores and the texts, lights the
 * scoring goal, reports to FootballScene and schedules RespawnBall. ballSpawned is cleared after a
 * goal on the host or offline and set again by RespawnBall, so each ball scores once. On a
 * client-only connection, a coroutine keeps adopting the ball tagged Football and RespawnBall
 * returns at once, leaving respawning to the server.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

 public class ScoreCounter : MonoBehaviour {

    public GameObject ball;
    public GameObject gui;
    public GameObject redGoal;
    public GameObject ballSpawn;
    public GameObject ballHiddenPosition;
    public GameObject blueGoalLights;
    public GameObject redGoalLights;
    public GUIText text1;
    public GUIText text2;
    public float ballRespawnTime;
    public bool ballSpawned;
    private FootballScene sceneScript;

    void Start()
    { 
        // The score GUI appears at start only when a score already exists, outside demo mode,
        // Football game mode and multiplayer football.
        if (GameManager.Instance.footballScore1 > 0 || GameManager.Instance.footballScore2 > 0)
        {
            if (!GameManager.Instance.matchSettings.demoMode)
            {
                if (GameManager.Instance.matchSettings.gameMode != Utils.GameMode.Multiplayer || 
                    GameManager.Instance.multiplayerSettings.multiplayerMode != GameManager.MultiplayerMode.Football)
                {
                    if (GameManager.Instance.matchSettings.gameMode != Utils.GameMode.Football)
                    {
                        gui.SetActive(true);
                        text1.text = GameManager.Instance.footballScore1.ToString();
                        text2.text = GameManager.Instance.footballScore2.ToString();
                    }
                }
            }
        }

        // Requires the scene manager object to carry a FootballScene; GoalScored and MatchLength
        // are read from it.
        sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<FootballScene>();

        if (NetworkClient.active && !NetworkServer.active)
        {
            StartCoroutine(WaitForClientBall());
        }

        ballSpawned = true;
    }

    private IEnumerator WaitForClientBall()
    {
        if (NetworkServer.active)
        {
            yield break;
        }

        // The loop has no exit; it ends only when Unity stops the coroutine, for example when this
        // object is destroyed or deactivated. Each pass re-fetches the active object tagged
        // Football.
        while (true)
        {
            GameObject multiplayerBall = GameObject.FindGameObjectWithTag("Football");
            if (multiplayerBall != null)
            {
                ball = multiplayerBall;
                multiplayerBall.transform.parent = transform;
            }

            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.3f));
        }
    }

    public void ScoreForPlayer(int player)
    {
        // Ignores goals while a ball is waiting to respawn, so one ball crossing the line is
        // counted once.
        if (!ballSpawned)
        {
            return;
        }

        // demo mode goes on indefinitely
        if (GameManager.Instance.matchSettings.demoMode)
        {
            // In demo mode no score is kept; only a respawn is scheduled.
            Invoke("RespawnBall", ballRespawnTime);
            ballSpawned = false;
            return;
        }

        // Shows the GUI on the first goal, under the same mode rules as Start.
        if (GameManager.Instance.footballScore1 == 0 && GameManager.Instance.footballScore2 == 0)
        {
            if (GameManager.Instance.matchSettings.gameMode != Utils.GameMode.Multiplayer ||
                GameManager.Instance.multiplayerSettings.multiplayerMode != GameManager.MultiplayerMode.Football)
            {
                if (GameManager.Instance.matchSettings.gameMode != Utils.GameMode.Football)
                {
                    gui.SetActive(true);
                }
            }
        }
        if (player == 1)   
        {
            // client score is not synced to server
            if (!NetworkClient.active || NetworkServer.active)
            {
                GameManager.Instance.footballScore1++;             
            }

            if (redGoalLights != null)
            {
                redGoalLights.SetActive(true);
                // The lights stay on for 1.8 s and are turned off by name through Invoke.
                Invoke("HideRedGoalLights", 1.8f);
            }

            // Shows GameManager's value, which on a client-only connection has not been
            // incremented here.
            text1.text = GameManager.Instance.footballScore1.ToString ();

            // Mission progress is only recorded offline; player 1 counts as FootballGoals, player
            // 2 as FootballOpponentGoals.
            if (!GameManager.Instance.matchSettings.demoMode && !NetworkClient.active)
            {
                sceneScript.IncreaseMissionEndCondition(Serializer.Mission.EndConditionType.FootballGoals, 1);
            }
        }
        else if (player == 2)
        {
            // client score is not synced to server
            if (!NetworkClient.active || NetworkServer.active)
            {
                GameManager.Instance.footballScore2++;             
            }

            if (blueGoalLights != null)
            {
                blueGoalLights.SetActive(true);
                Invoke("HideBlueGoalLights", 1.8f);
            }

            text2.text = GameManager.Instance.footballScore2.ToString ();

            if (!GameManager.Instance.matchSettings.demoMode && !NetworkClient.active)
            {
                sceneScript.IncreaseMissionEndCondition(Serializer.Mission.EndConditionType.FootballOpponentGoals, 1);
            }
        }

        // FootballScene is told of the goal by the server in multiplayer football, or in Football
        // game mode; every path schedules RespawnBall.
        if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football &&
            NetworkServer.active)
        {
            sceneScript.GoalScored(player);
            Invoke("RespawnBall", ballRespawnTime);

        }
        else if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Football)
        {
            sceneScript.GoalScored(player);
            Invoke("RespawnBall", ballRespawnTime);
        }
        // client waits for ball to be respawned from server side rpc
        else
        {
            Invoke("RespawnBall", ballRespawnTime);
        }

        // On a client-only connection ballSpawned stays true, so this gate does not apply there.
        if (!NetworkClient.active || NetworkServer.active)
        {
            ballSpawned = false;
        }
    }

    /// <summary>
    /// Outside demo mode, once either score reaches MatchLength the ball is not respawned and
    /// ballSpawned stays false. For example, with MatchLength 5 a 5–3 score stops play, and later
    /// ScoreForPlayer calls return early.
    /// </summary>
    public void RespawnBall()
    {
        if (!NetworkServer.active && NetworkClient.active)
        {
            return;
        }

        if (!GameManager.Instance.matchSettings.demoMode)
        {
            if (GameManager.Instance.footballScore1 >= sceneScript.MatchLength ||
                GameManager.Instance.footballScore2 >= sceneScript.MatchLength)
            {
                return;
            }
        }

        // Clears velocity, spin and rotation so the ball starts still at the spawn point.
        ball.SetActive(true);
        ball.transform.position = ballSpawn.transform.position;
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        body.velocity = Vector2.zero;
        body.angularVelocity = 0.0f;
        body.rotation = 0.0f;

        ballSpawned = true;
    }

    /// <summary>
    /// Invoked by name from ScoreForPlayer 1.8 s after a goal.
    /// </summary>
    public void HideBlueGoalLights()
    {
        blueGoalLights.SetActive(false);
    }

    public void HideRedGoalLights()
    {
        redGoalLights.SetActive(false);
    }
}
