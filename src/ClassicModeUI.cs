/*
 * Drives the classic-mode HUD: star rows per player, "scores"/"wins"/mission banners, a spinner
 * marking the newest star, and the end-of-game slider bars. It subscribes to BaseScene's static
 * PlayerScored and GameStateChanged events only while enabled. On a networked client that is not
 * also the server, Awake swaps every player-1 and player-2 asset (star arrays, text keys, colours,
 * spinners), so the p1 fields then point at the assets that were p2's. PlayerScored updates
 * labels, stars and spinners point by point. GameEnded chooses which SliderPanel bars slide in and
 * at which key positions, based on game mode, mission state and whether replays are on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class ClassicModeUI : MonoBehaviour
{
    public GameObject sliderPanel;
    public GameObject[] p1BlancStars;
    public GameObject[] p1ScoreStars;
    public GameObject[] p2BlancStars;
    public GameObject[] p2ScoreStars;
    public GameObject scoreText;
    public GameObject winText;
    public GameObject redSpinner;
    public GameObject blueSpinner;

    /// <summary>
    /// Animator whose "MoveStars" bool is set on GameEnded and cleared on GameStarted.
    /// </summary>
    private Animator _myAnimator;

    private SliderPanel _sliderPanelScript;
    private LocalizationManager _lman;
    private BaseScene _sceneScript;
    private GameManager _gman;

    /// <summary>
    /// Anchored positions of P1GrayStars and P2GrayStars from Awake, written back on GameStarted
    /// after the star animation may have moved them.
    /// </summary>
    private Vector2 blueStarOrigAnchors;
    private Vector2 redStarOrigAnchors;

    /// <summary>
    /// Localization keys, not display text; they are swapped on a client so each side keeps its own
    /// wording.
    /// </summary>
    private string blueWinsText;
    private string blueScoresText;
    private string redWinsText;
    private string redScoresText;

    /// <summary>
    /// Team colours for the banners; swapped together with the keys on a client.
    /// </summary>
    private Color p1Color;
    private Color p2Color;

    void OnEnable()
    {
        // The events are static, so the handlers must be removed in OnDisable or they would still
        // be called after this object is gone.
        BaseScene.PlayerScored += PlayerScored;
        BaseScene.GameStateChanged += GameStateChanged;
    }

    void OnDisable()
    {
        BaseScene.PlayerScored -= PlayerScored;
        BaseScene.GameStateChanged -= GameStateChanged;
    }

    void Awake()
    {
        blueWinsText = "blue_wins";
        blueScoresText = "blue_scores";
        redWinsText = "red_wins";
        redScoresText = "red_scores";

        p1Color = new Color32(67, 167, 248, 255);
        p2Color = new Color32(255, 44, 51, 255);

        // True only on a pure client, not on a host, which runs both server and client.
        if (!NetworkServer.active && NetworkClient.active)
        {
            GameObject[] tmp;
            tmp = p1BlancStars;
            p1BlancStars = p2BlancStars;
            p2BlancStars = tmp;
            tmp = p1ScoreStars;
            p1ScoreStars = p2ScoreStars;
            p2ScoreStars = tmp;

            string tmpString = blueWinsText;
            blueWinsText = redWinsText;
            redWinsText = tmpString;
            tmpString = blueScoresText;
            blueScoresText = redScoresText;
            redScoresText = tmpString;

            Color tmpColor = p1Color;
            p1Color = p2Color;
            p2Color = tmpColor;

            GameObject tmpSpinner = blueSpinner;
            blueSpinner = redSpinner;
            redSpinner = tmpSpinner;
        }

        _myAnimator = GetComponent<Animator>();


        scoreText.SetActive(false);
        winText.SetActive(false);

        // Scores are reset before the gray star positions are read, so the stored anchors come
        // from the starting layout.
        ResetScores();
        blueStarOrigAnchors = GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition;
        redStarOrigAnchors = GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition;}

    void Start()
    {
        _gman = GameManager.Instance;
        _lman = LocalizationManager.Instance;
        _sliderPanelScript = sliderPanel.GetComponent<SliderPanel>();
        // The scene script is found by the name in Loader.SCENE_MANAGER_NAME and supplies
        // PlayReplay and OnClickWinPrizesSlider as button callbacks.
        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
    }

    private void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                // Each new round clears the spinners that marked the previous point.
                redSpinner.SetActive(false);
                blueSpinner.SetActive(false);
            break;
            case GameStateEvent.RoundEnded:
                break;
            case GameStateEvent.GameStarted:
                // Full reset for a new game: stars back to blank, star animation off and gray rows
                // moved back to their stored anchors.
                ResetScores();
                _myAnimator.SetBool("MoveStars", false);
                GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition = blueStarOrigAnchors;
                GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition = redStarOrigAnchors;
                break;
            case GameStateEvent.GameEnded:
                _myAnimator.SetBool("MoveStars", true);
                // Default slot for the win-prizes bar; the ad branch below overwrites it.
                Vector3 pos = _sliderPanelScript.position3;

                // The replay bar is set up in every branch, but it slides in only where replays
                // are enabled.
                _sliderPanelScript.viewReplayBar.Init(string.Empty, _lman.GetString("watch_replay"), _sceneScript.PlayReplay);

                // Multiplayer games show no end-of-game bars.
                if (_gman.matchSettings.gameMode == Utils.GameMode.Multiplayer)
                {

                }
                else if (_gman.currentMission != null && _gman.currentMission.completed)
                {
                    // No button delegate is passed, so the mission bar's Slider adds no click
                    // listener.
                    _sliderPanelScript.missionCompleteBar.Init(string.Empty, _lman.GetString("choose_reward"));
                    if (_gman.EveryplayManager.IsEnabled)
                    {
                        // With replays on, the replay bar sits at position0, below slot 1, and the
                        // mission bar sits at position4.
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position0));
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position4));
                    }
                    else
                    {
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position3));
                    }
                }
                else
                {
                    // attach delegate function to watch ad button
                    Slider.BtnDelegate watchAdBtnDel = delegate
                    {
                        Debug.Log("WATCH AD!");
                        GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>().ShowRewardedVideo(Utils.AdRewardType.Coins, "Endscreen", 30, 0);
                    };
                    _sliderPanelScript.watchAdBar.Init(string.Empty, _lman.GetString("earn_coins"), watchAdBtnDel);
                    // Interactability reflects video availability at the moment the game ends and
                    // is not refreshed afterwards.
                    _sliderPanelScript.watchAdBar.buttonObj.GetComponent<Button>().interactable = Supersonic.Agent.isRewardedVideoAvailable();
                    // With replays, bars stack replay at position1, ad at position3 and prizes at
                    // position5; without, ad at position2 and prizes at position4.
                    if(_gman.EveryplayManager.IsEnabled)
                    {
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.9f, _sliderPanelScript.position1));
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position3));
                        pos = _sliderPanelScript.position5;
                    }
                    else
                    {
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position2));
                        pos = _sliderPanelScript.position4;
                    }

                    Slider.BtnDelegate winPrizesBtnDel = _sceneScript.OnClickWinPrizesSlider;
                    _sliderPanelScript.winPrizesBar.Init(string.Empty, _lman.GetString("win_prizes"), winPrizesBtnDel);
                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.winPrizesBar, SliderPanel.Animations.slideInFromLeft, 0.5f, pos));
                }
                break;
        }
    }

    private void PlayerScored(int player, int score, bool playerWon)
    {
        // Score is 1-based and the star arrays are 0-based, so a score of 3 lights index 2.
        int scorePosition = score - 1;

        Text scoreLabel = scoreText.GetComponent<Text>();
        Text winLabel = winText.GetComponent<Text>();

        //Mission Complete
        if (playerWon && _gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.completed)
        {
            scoreLabel.text = _lman.GetString("mission_complete");
            scoreLabel.color = new Color32(67, 167, 248, 255);

            scoreText.SetActive(true);

            if (scorePosition >= 0 && scorePosition < p1ScoreStars.Length)
            {
                p1ScoreStars[scorePosition].SetActive(true);
                p1ScoreStars[scorePosition].GetComponent<Animator>().SetTrigger("Run");
            }
        }
        //Tie
        else if (player == 0)
        {
            scoreLabel.text = _lman.GetString("tie");
            scoreLabel.color = new Color32(115, 223, 74, 255);

            scoreText.SetActive(true);
        }
        //P1
        else if (player == 1)
        {
            if (playerWon)
            {
                winLabel.text = _lman.GetString(blueWinsText);
                winLabel.color = p1Color;

                winText.SetActive(true);
            }
            else
            {
                scoreLabel.text = _lman.GetString(blueScoresText);
                scoreLabel.color = p1Color;

                scoreText.SetActive(true);
            }
            if (scorePosition >= 0 && scorePosition < p1ScoreStars.Length)
            {
                // The host fills player 1's stars left to right and a client fills them mirrored,
                // e.g. with 5 stars, score 2 gives index 1 on the host and 5-1-1 = 3 on a client.
                // The range check uses the score array's length while the index uses the blank
                // array's, so both arrays must be the same length.
                int starBarIndex = (!NetworkServer.active && NetworkClient.active) ? (p1BlancStars.Length - 1) - scorePosition : scorePosition;
                p1ScoreStars[starBarIndex].SetActive(true);
                p1BlancStars[starBarIndex].SetActive(false);
                p1ScoreStars[starBarIndex].GetComponent<Animator>().SetTrigger("Run");
            }
        }
        //P2
        else if (player == 2)
        {
            GameManager gman = GameManager.Instance;
            // A failed active mission takes priority over the win and score banners for player 2.
            if (gman.currentMission != null && gman.currentMission.active && gman.currentMission.Failed())
            {
                //Mission Failed
                scoreLabel.text = _lman.GetString("whoops");
                scoreLabel.color = new Color32(255, 44, 51, 255);

                scoreText.SetActive(true);
            }
            else if (playerWon)
            {
                winLabel.text = _lman.GetString(redWinsText);
                winLabel.color = p2Color;

                winText.SetActive(true);
            }
            else
            {
                scoreLabel.text = _lman.GetString(redScoresText);
                scoreLabel.color = p2Color;

                scoreText.SetActive(true);
            }

            if (scorePosition >= 0 && scorePosition < p2ScoreStars.Length)
            {
                // Player 2 uses the opposite mapping to player 1: mirrored on the host, straight
                // on a client.
                int starBarIndex = (!NetworkServer.active && NetworkClient.active) ? scorePosition : (p2BlancStars.Length - 1) - scorePosition;
                p2ScoreStars[starBarIndex].SetActive(true);
                p2BlancStars[starBarIndex].SetActive(false);
                p2ScoreStars[starBarIndex].GetComponent<Animator>().SetTrigger("Run");
            }
        }

        // After a point that did not end the game, the replay bar is offered and a spinner marks
        // the newly lit star.
        if (!playerWon)
        {
            //Show Replay button whether a Mission or Adventure game is played.
            if (_gman.matchSettings.gameMode != Utils.GameMode.Multiplayer && _gman.EveryplayManager.IsEnabled)
            {
                Slider.BtnDelegate viewReplayBtnDel = _sceneScript.PlayReplay;
                _sliderPanelScript.viewReplayBar.Init(string.Empty, _lman.GetString("watch_replay"), viewReplayBtnDel);
                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position1));
            }

            if (player == 1)
            {
                // Same index mapping as when the star was lit; score must be between 1 and the
                // star count here.
                int starBarIndex = (!NetworkServer.active && NetworkClient.active) ? (p1BlancStars.Length - 1) - scorePosition : scorePosition;
                ShowSpinnerAtPosition(blueSpinner, p1ScoreStars[starBarIndex].transform.position);
            }
            else if (player == 2)
            {
                int starBarIndex = (!NetworkServer.active && NetworkClient.active) ? scorePosition : (p2BlancStars.Length - 1) - scorePosition;
                ShowSpinnerAtPosition(redSpinner, p2ScoreStars[starBarIndex].transform.position);
            }
        }

        if (playerWon)
        {
            // Mode is "1p Classic" when player 2 is AI; any player other than 1, including a tie,
            // is logged as "p2", and the player number goes in as the event value.
            string mode = _gman.matchSettings.p2AIOn ? "1p Classic" : "2p Classic";
            string winner = player == 1 ? "p1" : "p2";
            AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Game", "Completed", mode, "Victory - " + winner }, player);
        }
    }

    private void ShowSpinnerAtPosition(GameObject spinner, Vector3 position)
    {
        // Uses the star's world position, so the spinner sits on the star whatever their parents
        // are.
        spinner.transform.position = position;
        spinner.SetActive(true);
    }

    /// <summary>
    /// Every score star off and every blank star on, which is the start-of-game look.
    /// </summary>
    private void ResetScores()
    {
        foreach (GameObject star in p1ScoreStars)
        {
            star.SetActive(false);
        }
        foreach (GameObject star in p2ScoreStars)
        {
            star.SetActive(false);
        }
        foreach (GameObject star in p1BlancStars)
        {
            star.SetActive(true);
        }
        foreach (GameObject star in p2BlancStars)
        {
            star.SetActive(true);
        }
    }
}
