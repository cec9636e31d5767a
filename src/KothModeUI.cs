/*
 * Drives the single-player king-of-the-hill HUD and its end screens from BaseScene's static
 * events. PlayerScored keeps player 1's running score. GameStateChanged resets that score when a
 * round starts, loads the stored high score when a game starts, picks the caption and colour of
 * the final score when a round ends, and when a game ends saves a beaten high score and slides
 * score, reward, replay and ad bars into numbered slots of the SliderPanel. Awake caches the Text
 * components, and Start fills in the manager and scene references that every handler reads. When
 * the current mission wins by collecting items, scores read "n/total" and the high-score panel is
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class KothModeUI : MonoBehaviour {
	public GameObject sliderPanel;
	
	public GameObject levelName;
	public GameObject score;
	public GameObject highScore;

    public GameObject finalScore;
    public GameObject highScoreBase;

    private LocalizationManager lman;

    private Text _levelNameLabel;
	private Text _scoreLabel;
	private Text _highScoreLabel;
    private Text _finalScoreLabel;

	private SliderPanel _sliderPanelScript;
	
	private BaseScene _sceneScript;
	
	/// <summary>
	/// Loaded from GameManager for the current map when a game starts, then compared with
	/// _currentScore when a round ends and when the game ends.
	/// </summary>
	private int _currentHighScore;	
	
	/// <summary>
	/// Player 1's latest score as reported by PlayerScored; it is replaced, not added to, and set
	/// back to 0 at each round start.
	/// </summary>
	private int _currentScore;
	
	private GameManager _gman;
	
	/// <summary>
	/// The events are static, so the handlers are added while the component is enabled and removed
	/// in OnDisable; otherwise a disabled or destroyed HUD would keep receiving them.
	/// </summary>
	private void OnEnable() {
		
		
		BaseScene.PlayerScored += PlayerScored;
		BaseScene.GameStateChanged += GameStateChanged;
	}
	
	private void OnDisable() {

		
		BaseScene.PlayerScored -= PlayerScored;
		BaseScene.GameStateChanged -= GameStateChanged;
	}

	/// <summary>
	/// Runs before Start, so the Text references exist before Start or any handler writes to them;
	/// the final score stays hidden until a round ends.
	/// </summary>
	private void Awake() {
		_levelNameLabel = levelName.GetComponent<Text>();
        _scoreLabel = score.GetComponent<Text>();
        _highScoreLabel = highScore.GetComponent<Text>();
        _finalScoreLabel = finalScore.GetComponent<Text>();
		
        finalScore.SetActive(false);
	}
	
	
	// Use this for initialization
	void Start () {

       

        lman = LocalizationManager.Instance;

		_gman = GameManager.Instance;
		// The scene manager object is found by name; its BaseScene supplies the map id, the map
		// name key and the replay action used below.
		_sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		_sliderPanelScript = sliderPanel.GetComponent<SliderPanel>();

        levelName.SetActive(false);
		
		// For item-collection missions the label starts as "0/N" with N = itemsToCollect (5 gives
		// "0/5") and the high-score panel is hidden; in every other case it starts as "0" with the
		// panel shown.
		if (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null)
        {

            if (_gman.currentMission.roundSettingsOverride.winByCollectingItems)
            {
                highScoreBase.SetActive(false);
                _scoreLabel.text = "0/" + _gman.currentMission.roundSettingsOverride.itemsToCollect;
            }
            else
            {
                _scoreLabel.text = "0";
                highScoreBase.SetActive(true);
            }
        }
        else {
            _scoreLabel.text ="0";
			highScoreBase.SetActive(true);
		}
        
        
	}

    /// <summary>
    /// Each GameStateEvent case updates a different part of the HUD; only RoundEnded and GameEnded
    /// build the end-screen bars.
    /// </summary>
    void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                {
                    _currentScore = 0;
                    score.SetActive(true);
                    // Uses the same rule as Start, so each new round's label starts again from
                    // zero.
                    _scoreLabel.text = (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null && _gman.currentMission.roundSettingsOverride.winByCollectingItems) ? "0/" + _gman.currentMission.roundSettingsOverride.itemsToCollect : "0";
                }
                break;
            case GameStateEvent.RoundEnded:
                {
                    // Captions are checked in order: a completed active mission, then a new high
                    // score (only when there is no active mission or the mission allows high
                    // scores), then a zero score in red, then the plain score in blue. For
                    // example, a score of 7 against a stored 5 outside a mission shows
                    // "new_high_score".
                    if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.completed)
                    {
                        _finalScoreLabel.text = lman.GetString("mission_complete");
                        _finalScoreLabel.color = new Color32(67,167,248,255);
                    }
                    else if ((_gman.currentMission == null || !_gman.currentMission.active || _gman.currentMission.allowsHighScore) && _currentScore > _currentHighScore)
                    {

                        _finalScoreLabel.text = lman.GetString("new_high_score");
                        _finalScoreLabel.color = new Color32(67,167,248,255);
                    }
                    else if (_currentScore == 0)
                    {
                        // survived is true only for missions that override the round to win by
                        // time with playerToWinByTime == 1; in that case the seconds survived are
                        // shown in place of the score.
                        bool survived = (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null) ? (_gman.currentMission.roundSettingsOverride.winByTime && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1) : false;
                        if (survived)
                        {
                            _finalScoreLabel.text = lman.GetFormattedString("x_seconds_survived", new string[] { _gman.secondsSurvided.ToString() });
                        }
                        else
                        {
                            _finalScoreLabel.text = lman.GetString("your_score") + " " + _currentScore.ToString();
                        }
                        _finalScoreLabel.color = new Color32(255, 44, 51, 255);
                    }
                    else
                    {
                        bool survived = (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null) ? (_gman.currentMission.roundSettingsOverride.winByTime && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1) : false;
                        if (survived)
                        {
                            _finalScoreLabel.text = lman.GetFormattedString("x_seconds_survived", new string[] { _gman.secondsSurvided.ToString() });
                        }
                        else
                        {
                            _finalScoreLabel.text = lman.GetString("your_score") + " " + _currentScore.ToString();
                        }
                        _finalScoreLabel.color = new Color32(67,167,248,255);
                    }

                    finalScore.SetActive(true);

                    print("replay unity tvos");
                    // The replay bar's button calls the scene's PlayReplay.
                    _sliderPanelScript.viewReplayBar.Init(string.Empty, lman.GetString("watch_replay"), _sceneScript.PlayReplay);

                    // The replay bar goes in a lower slot (position0) when the mission is
                    // complete, to leave room for the reward bar added at game end.
                    if (_gman.EveryplayManager.IsEnabled)
                    {
                        if (_gman.currentMission != null && _gman.currentMission.completed)
                        {
                            _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position0));
                        }
                        else
                        {
                            _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position1));
                        }
                    }
                }
                break;

            case GameStateEvent.GameStarted:
                levelName.SetActive(false);
                // The high score is loaded once per game for this map's id; RoundEnded and
                // GameEnded both compare against this value.
                _currentHighScore = _gman.GetKothHighScoreForLevel(_sceneScript.mapScript.id);
                _highScoreLabel.text = _currentHighScore.ToString();
                break;

            // When the game ends the running score is hidden, and the mission name or the map name
            // is shown in its place.
            case GameStateEvent.GameEnded:
                score.SetActive(false);
                if (_gman.currentMission != null && _gman.currentMission.active)
                {
                    _levelNameLabel.text = lman.GetString(_gman.currentMission.missionName);
                }
                else
                {
                    _levelNameLabel.text = lman.GetString(_sceneScript.mapScript.nameKey);
                }
                levelName.SetActive(true);

                // A completed mission shows only the reward bar (plus the replay bar when
                // enabled). Every other outcome shows a score bar and an ad bar.
                if (_gman.currentMission != null && _gman.currentMission.completed)
                {
					_sliderPanelScript.missionCompleteBar.Init(string.Empty,lman.GetString("choose_reward"), null);
					
					
					if (_gman.EveryplayManager.IsEnabled) {
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar, SliderPanel.Animations.slideInFromLeft, 0.5f, _sliderPanelScript.position0));
						_sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position4));
					}
					else {
						_sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position3));

					}

				}
				else {
                    if (_gman.currentMission == null || !_gman.currentMission.active || _gman.currentMission.allowsHighScore)
                    {



                        // This is the only place the high score is saved. The test is strictly
                        // greater, so tying the stored score saves nothing. Missions that disallow
                        // high scores never reach it.
                        if (_currentScore > _currentHighScore)
                        {
                            _gman.SetKothHighScoreForLevel(_sceneScript.mapScript.id, _currentScore);
                            // Newlines in the localized caption are replaced with spaces so it
                            // fits on one line of the bar.
                            _sliderPanelScript.scoreBar.Init(_currentScore.ToString(), lman.GetStringAndReplaceOccurences("new_high_score", "\n", " "), null);
                        
                        }

                        else
                        {
                            bool survived = (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null) ? (_gman.currentMission.roundSettingsOverride.winByTime && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1) : false;
                            if (survived)
                            {
                                _sliderPanelScript.scoreBar.Init(_gman.secondsSurvided.ToString(), lman.GetFormattedString("x_seconds_survived", new string[] { _gman.secondsSurvided.ToString() }), null);
                            }
                            else
                            {
                                _sliderPanelScript.scoreBar.Init(_currentScore.ToString(), lman.GetString("your_score"), null);
                            }
                        }
                    }
                    else
                    {


                        bool survived = (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null) ? (_gman.currentMission.roundSettingsOverride.winByTime && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1) : false;
                        if (survived)
                        {
                            _sliderPanelScript.scoreBar.Init(_gman.secondsSurvided.ToString(), lman.GetFormattedString("x_seconds_survived", new string[] { _gman.secondsSurvided.ToString() }), null);
                        }
                        else
                        {
                            _sliderPanelScript.scoreBar.Init(_currentScore.ToString(), lman.GetString("your_score"), null);
                        }
                 
             
  
                    }

					// Runs when the ad bar's button is pressed and asks the rewarded-video helper
					// found by tag to show a coin-reward video from the end screen.
					Slider.BtnDelegate watchAdDelegate = () => {
						Debug.Log("WATCH AD!");

                        // do the Supersonic R-V here:
                        GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>().ShowRewardedVideo(Utils.AdRewardType.Coins, "Endscreen", 30, 0);
					};
					
					_sliderPanelScript.watchAdBar.Init(string.Empty, LocalizationManager.Instance.GetString("earn_coins"), watchAdDelegate);
					// Availability is checked once, when the bar is set up; the button's state is
					// not refreshed afterwards.
					_sliderPanelScript.watchAdBar.buttonObj.GetComponent<Button>().interactable = Supersonic.Agent.isRewardedVideoAvailable();
					// When replays are enabled, the score and ad bars use slots 5 and 3; otherwise
					// they use slots 4 and 2.
					if (_gman.EveryplayManager.IsEnabled) {
                        _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.scoreBar, SliderPanel.Animations.slideInFromLeft, 0.9f, _sliderPanelScript.position5));
						_sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position3));
					}
					else {
						_sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.scoreBar, SliderPanel.Animations.slideInFromLeft, 0.9f, _sliderPanelScript.position4));
						_sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, SliderPanel.Animations.slideInFromRight, 0.7f, _sliderPanelScript.position2));
					
					}

				}

                // Sent on every game end, missions included, with the final score as the value.
                AnalyticsController.GameAnalyticsDesignEvent(new[] { "Game", "Completed", "1P Koth", "Killscore"}, _currentScore);
                break;
        }
    }

    /// <summary>
    /// Only player 1's scores are shown. The reported score replaces the current one, and the label
    /// adds "/itemsToCollect" for item-collection missions.
    /// </summary>
    void PlayerScored(int player, int score, bool playerWon)
    {
        if (player == 1)
        {
            if (_gman.currentMission != null && _gman.currentMission.roundSettingsOverride != null && _gman.currentMission.roundSettingsOverride.winByCollectingItems)
            {
                _currentScore = score;
                _scoreLabel.text = _currentScore.ToString() + "/" + _gman.currentMission.roundSettingsOverride.itemsToCollect;
            }
            else
            {
                _currentScore = score;
                _scoreLabel.text = _currentScore.ToString();

            }
           
        }
    }
}
