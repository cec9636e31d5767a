/*
 * Drives the football match HUD: score stars for both sides, the "scores" and "wins" banners, a
 * fading spinner at the star just earned, and the end-of-game slider bars. It reacts to the
 * scene's PlayerScored and GameStateChanged events while enabled. On a network client that is not
 * also the server, Awake swaps every player-one and player-two pair (stars, text keys, colours and
 * spinners), and PlayerScored mirrors its star indices to match. GameStarted clears the stars and
 * restores their positions. GameEnded starts the star animation and slides in bars chosen by game
 * mode, mission state, recording availability and a cross-promo campaign.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class FootballModeUI : MonoBehaviour {
    public GameObject sliderPanel;
    public GameObject[] p1BlancStars;
    public GameObject[] p1ScoreStars;
    public GameObject[] p2BlancStars;
    public GameObject[] p2ScoreStars;
    public GameObject scoreText;
    public GameObject winText;
    public GameObject redSpinner;
    public GameObject blueSpinner;
    public Image prizesImage;
    public SoundButton prizesSoundButton;

    /// <summary>
    /// Sprite put into the prizes button when the end-screen cross-promo campaign is shown.
    /// </summary>
    public Sprite daSportsLogo;

    private Animator _myAnimator;
    private SliderPanel _sliderPanelScript;
    private LocalizationManager _lman;
    private BaseScene _sceneScript;
    private GameManager _gman;

    /// <summary>
    /// Anchored positions of the gray star groups, captured in Awake and restored at each
    /// GameStarted after the "MoveStars" animation has shifted them.
    /// </summary>
    private Vector2 blueStarOrigAnchors;
    private Vector2 redStarOrigAnchors;

    /// <summary>
    /// The spinner currently fading in Update. _fadeOutSpinner switches the fade on and off.
    /// </summary>
    private GameObject _activeSpinner;
    private bool _fadeOutSpinner;

    /// <summary>
    /// These hold localization keys, not display text, and Awake may swap them between sides.
    /// </summary>
    private string blueWinsText;
    private string blueScoresText;
    private string redWinsText;
    private string redScoresText;

    private Color p1Color;
    private Color p2Color;


    void OnEnable()
    {
        // Handlers are attached only while enabled, and OnDisable removes the same pair, so a
        // disabled object receives no events.
        BaseScene.PlayerScored += PlayerScored;
        BaseScene.GameStateChanged += GameStateChanged;
    }

    void OnDisable()
    {
        BaseScene.PlayerScored -= PlayerScored;
        BaseScene.GameStateChanged -= GameStateChanged;
    }

    // Use this for initialization
    void Awake()
    {
        blueWinsText = "blue_wins";
        blueScoresText = "blue_scores";
        redWinsText = "red_wins";
        redScoresText = "red_scores";

        // Side colours applied to the banner text: blue for player one and red for player two,
        // unless swapped below.
        p1Color = new Color32(67, 167, 248, 255);
        p2Color = new Color32(255, 44, 51, 255);
        
        // Only a pure client swaps. A host or an offline game keeps the assignment set in the
        // inspector.
        if(!NetworkServer.active && NetworkClient.active)
        {
            GameObject[] swapStars = p1BlancStars;
            p1BlancStars = p2BlancStars;
            p2BlancStars = swapStars;

            swapStars = p1ScoreStars;
            p1ScoreStars = p2ScoreStars;
            p2ScoreStars = swapStars;

            string swapText = blueWinsText;
            blueWinsText = redWinsText;
            redWinsText = swapText;
            
            swapText = blueScoresText;
            blueScoresText = redScoresText;
            redScoresText = swapText;

            Color swapCol = p1Color;
            p1Color = p2Color;
            p2Color = swapCol;

            GameObject swapSpin = blueSpinner;
            blueSpinner = redSpinner;
            redSpinner = swapSpin;
        }
        
        _myAnimator = GetComponent<Animator>();
        scoreText.SetActive(false);
        winText.SetActive(false);

        ResetScores();

        // The gray star groups are found by name, so objects with these names must exist in the
        // scene when Awake runs.
        blueStarOrigAnchors = GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition;
        redStarOrigAnchors = GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition;
    }

    // Use this for initialization
    void Start()
    {
        _lman = LocalizationManager.Instance;
        _gman = GameManager.Instance;
        _sliderPanelScript = sliderPanel.GetComponent<SliderPanel>();
        // The scene manager object is found by the loader's name constant. It supplies PlayReplay
        // and the win-prizes click handler used by the bars.
        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();

    }

    private void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                {
                    // Both spinners are hidden at round start, so a spinner from the previous goal
                    // does not carry over.
                    redSpinner.SetActive(false);
                    blueSpinner.SetActive(false);
                    break;
                }
            case GameStateEvent.RoundEnded:
                {
                    break;
                }
            case GameStateEvent.GameStarted:
                {
                    // Stars are cleared, the MoveStars flag is reset and the star groups go back
                    // to their captured positions before the animation runs again.
                    ResetScores();
                    _myAnimator.SetBool("MoveStars", false);
                    GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition = blueStarOrigAnchors;
                    GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition = redStarOrigAnchors;
                    break;
                }
            case GameStateEvent.GameEnded:
                {
                    _myAnimator.SetBool("MoveStars", true);

                    // pos is where the win-prizes bar lands. It starts at position3 and becomes
                    // position5 or position4 in the non-mission branch.
                    Vector3 pos = _sliderPanelScript.position3;

                    // The replay bar is prepared in every mode, but only the single-player
                    // branches below slide it in.
                    Slider.BtnDelegate replayFunction = new Slider.BtnDelegate(_sceneScript.PlayReplay);
                    _sliderPanelScript.viewReplayBar.Init(string.Empty, _lman.GetString("watch_replay"), replayFunction);

                    // In multiplayer no bar slides in.
                    if (_gman.matchSettings.gameMode == Utils.GameMode.Multiplayer) {
                    } else {
                        // A completed mission gets a "choose reward" bar with no click delegate.
                        // It goes to position4 below the replay bar when recording is enabled, or
                        // to position3 otherwise.
                        if (_gman.currentMission != null && _gman.currentMission.completed) {
                            _sliderPanelScript.missionCompleteBar.Init(string.Empty, _lman.GetString("choose_reward"), null);
                            if (_gman.EveryplayManager.IsEnabled) {
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position0));
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position4));
                            } else {
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position3));
                            }
                        } else {
                            // The coin bar asks the object tagged "Supersonic" for a rewarded
                            // coins video at the "Endscreen" placement, passing 30.
                            Slider.BtnDelegate watchAdDelegate = new Slider.BtnDelegate(() => { Debug.Log("WATCH AD!");
                                    GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>().ShowRewardedVideo(Utils.AdRewardType.Coins, "Endscreen", 30); });
                            // With recording enabled, the bars take positions 1, 3 and 5. Without
                            // it, they take 2 and 4. Their timing values rise 1.5, 1.7 and 1.9 so
                            // the bars appear one after another.
                            if (_gman.EveryplayManager.IsEnabled) {
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 1.5f, _sliderPanelScript.position1));
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, SliderPanel.Animations.slideInFromRight, 1.7f,   _sliderPanelScript.position3));
                                pos = _sliderPanelScript.position5;
                            } else {
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, SliderPanel.Animations.slideInFromRight, 1.7f,   _sliderPanelScript.position2));
                                pos = _sliderPanelScript.position4;
                            }
                            _sliderPanelScript.watchAdBar.Init(string.Empty, _lman.GetString("earn_coins"), watchAdDelegate);
                            // When the campaign is on, the win-prizes bar is turned into a
                            // cross-promo button. It gets a new label and logo, a "shown" event is
                            // logged, and a tap logs a "selected" event and opens a store link
                            // tagged for one or two players.
                            if (_gman.ShouldShowCampaign("SportsEndscreen")) {
                                Slider.BtnDelegate sportsPromoDelegate = new Slider.BtnDelegate(() => {
                                    Debug.Log("Directing to da sports page...");
                                    // Do analytics
                                    AnalyticsController.GameAnalyticsDesignEvent(new string[]{ "Crosspromo", "Selected", "SportsEndscreen", GameManager.Instance.PlayerData.countryCode });
                                    AnalyticsController.FlurryEvent("CROSSPROMO_SELECTED", new Dictionary<string,string> { {"campaign","SportsEndscreen"}, {"country",GameManager.Instance.PlayerData.countryCode} });
                                    if (GameManager.Instance.matchSettings.p2AIOn) {
                                        Application.OpenURL("https://app.appsflyer.com/com.pribevik.driveaheadsports?pid=DA_cross&c=kickoff_scr1P");
                                    } else {
                                        Application.OpenURL("https://app.appsflyer.com/com.pribevik.driveaheadsports?pid=DA_cross&c=kickoff_scr2P");
                                    }
                                });
                                AnalyticsController.GameAnalyticsDesignEvent(new string[]{ "Crosspromo", "Shown", "SportsEndscreen", GameManager.Instance.PlayerData.countryCode });
                                AnalyticsController.FlurryEvent("CROSSPROMO_SHOWN", new Dictionary<string,string> { {"campaign","SportsEndscreen"}, {"country",GameManager.Instance.PlayerData.countryCode} });
                                _sliderPanelScript.winPrizesBar.Init(string.Empty, _lman.GetString("get_driveahead_sports"), sportsPromoDelegate);
                                prizesImage.sprite = daSportsLogo;
                                // The logo is first given its native pixel size, then scaled to
                                // 0.15 to fit the button.
                                prizesImage.SetNativeSize();
                                prizesImage.rectTransform.localScale = new Vector3(0.15f, 0.15f, 1);
                                prizesSoundButton.transition = Selectable.Transition.ColorTint;
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.winPrizesBar, SliderPanel.Animations.slideInFromLeft, 1.9f, pos));
                            } else {
                                // Otherwise the bar keeps its usual win-prizes text and the
                                // scene's click handler.
                                Slider.BtnDelegate winPrizesDelegate = new Slider.BtnDelegate(_sceneScript.OnClickWinPrizesSlider);
                                _sliderPanelScript.winPrizesBar.Init(string.Empty, _lman.GetString("win_prizes"), winPrizesDelegate);
                                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.winPrizesBar, SliderPanel.Animations.slideInFromLeft, 1.9f, pos));
                            }
                        }
                    }
            
                    break;
                }
        }
    }

    private void PlayerScored(int player, int score, bool playerWon)
    {
        // score is the new total, so the star index is score minus one, e.g. a second goal lights
        // star 1.
        int index = score - 1;

        Text scoreTextComponent = scoreText.GetComponent<Text>();
        Text winTextComponent = winText.GetComponent<Text>();

        if (player == 1)
        {
            if (playerWon) {
                winTextComponent.text = _lman.GetString(blueWinsText);
                winTextComponent.color = p1Color;
                winText.SetActive(true);
            } else {
                scoreTextComponent.text = _lman.GetString(blueScoresText);
                scoreTextComponent.color = p1Color;
                scoreText.SetActive(true);
            }


            if (index >= 0 && index < p1ScoreStars.Length)
            {
                // On a client, player one's row counts from the far end: with 3 stars, index 0
                // lights star 2. The row length comes from the blank array, so it must match the
                // score array's length. Player two uses the opposite rule.
                int starIndex = !NetworkServer.active && NetworkClient.active ? p1BlancStars.Length - 1 - index : index;
                p1ScoreStars[starIndex].SetActive(true);
                p1ScoreStars[starIndex].GetComponent<Animator>().SetTrigger("Run");
            }
        }
        else if (player == 2)
        {
            GameManager gman = GameManager.Instance;
            // While an active mission has failed, a player-two goal shows "whoops" in place of the
            // win or score banner.
            if (gman.currentMission != null && gman.currentMission.active && gman.currentMission.Failed()) {
                scoreTextComponent.text = _lman.GetString("whoops");
                scoreTextComponent.color = p2Color;
                scoreText.SetActive(true);
            } else if (playerWon) {
                winTextComponent.text = _lman.GetString(redWinsText);
                winTextComponent.color = p2Color;
                winText.SetActive(true);
            } else {
                scoreTextComponent.text = _lman.GetString(redScoresText);
                scoreTextComponent.color = p2Color;
                scoreText.SetActive(true);
            }
                
            
            
            if (index >= 0 && index < p2ScoreStars.Length)
            {
                int starIndex = !NetworkServer.active && NetworkClient.active ? index : p2BlancStars.Length - 1 - index;
                p2ScoreStars[starIndex].SetActive(true);
                p2ScoreStars[starIndex].GetComponent<Animator>().SetTrigger("Run");
            }
        }
        
        // The score banner clears after 2 seconds. The win banner stays up.
        Invoke("HideScoreText", 2f);
        
        // A goal that does not end the game offers the replay bar, except in multiplayer and
        // football modes, and shows a spinner at the star just lit, using the same index rule as
        // above.
        if (!playerWon)
        {
            if (_gman.matchSettings.gameMode != Utils.GameMode.Multiplayer && _gman.matchSettings.gameMode != Utils.GameMode.Football)
            {
                Slider.BtnDelegate replayDelegate = new Slider.BtnDelegate(_sceneScript.PlayReplay);
                _sliderPanelScript.viewReplayBar.Init(string.Empty, _lman.GetString("watch_replay"), replayDelegate);
                _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position1));
            }

            if (player == 1)
            {
                int starIndex = !NetworkServer.active && NetworkClient.active ? p1BlancStars.Length - 1 - index : index;
                ShowSpinnerAtPosition(blueSpinner, p1ScoreStars[starIndex].transform.position);
            }
            else if (player == 2)
            {
                int starIndex = !NetworkServer.active && NetworkClient.active ? index : p2BlancStars.Length - 1 - index;
                ShowSpinnerAtPosition(redSpinner, p2ScoreStars[starIndex].transform.position);
            }
        }

        // A winning goal sends a completion event labelled by mode: the host sends "Wifi Soccer",
        // and an offline game sends 1p or 2p depending on the AI flag. A pure client leaves the
        // label empty and sends nothing.
        if (playerWon)
        {
            string gameModeStats = string.Empty;
            if (NetworkServer.active)
            {
                gameModeStats = "Wifi Soccer";
            }
            else if (!NetworkClient.active)
            {
                gameModeStats = _gman.matchSettings.p2AIOn ? "1p Soccer" : "2p Soccer";
            }

            if (!gameModeStats.Equals(string.Empty))
            {
                string playerString = player == 1 ? "p1" : "p2";
                AnalyticsController.GameAnalyticsDesignEvent(new string[]{ "Game", "Completed", gameModeStats, "Victory - " + playerString }, player);
            }
        }
    }

    private void ShowSpinnerAtPosition(GameObject spinner, Vector3 position)
    {
        // The spinner moves to the star, turns fully opaque and becomes the one that Update fades.
        spinner.transform.position = position;
        spinner.SetActive(true);

        _activeSpinner = spinner;
        Image spinnerImage = _activeSpinner.GetComponent<Image>();
        spinnerImage.color = new Color(1, 1, 1, 1);
        _fadeOutSpinner = true;
    }

    private void HideScoreText()
    {
        scoreText.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha drops by 0.005 each frame, so a full fade takes 200 frames, about 3.3 s at 60 fps.
        // Its length therefore depends on frame rate.
        if (_fadeOutSpinner)
        {
            Image spinnerImage = _activeSpinner.GetComponent<Image>();

            if (spinnerImage != null)
            {
                spinnerImage.color = new Color(1, 1, 1, spinnerImage.color.a - 0.005f);

                if (spinnerImage.color.a <= 0)
                {
                    _activeSpinner.SetActive(false);
                    _fadeOutSpinner = false;
                }
            }
        }
    }

    /// <summary>
    /// Only the earned stars are hidden. The blank stars stay as they are.
    /// </summary>
    void ResetScores()
    {
        foreach (var star in p1ScoreStars)
        {
            star.SetActive(false);
        }

        foreach (var star in p2ScoreStars)
        {
            star.SetActive(false);
        }
    }
}
