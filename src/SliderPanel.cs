/*
 * Lays out and animates the end-of-round bars. Start turns the canvas height into six vertical key
 * positions and hides every bar. RunSlideAction starts a SlideAction coroutine that, after a
 * delay, activates a bar at a key position and fires its slide-in animator trigger. On
 * RoundStarted, HideBars cancels actions still waiting, forgets all of them and deactivates every
 * bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SliderPanel : MonoBehaviour {

    public GameObject canvasObj;

    //--------------------------------------
    // BAR OBJECTS
    //--------------------------------------
    // Encapsulates the phisical bars
    public Slider winPrizesBar;
    public Slider watchAdBar;
    public Slider viewReplayBar;
    public Slider scoreBar;
    public Slider missionCompleteBar;
    private Slider[] bars;

    /// <summary>
    /// Trigger names on each bar's Animator, passed to SlideAction.
    /// </summary>
    public class Animations
    {
        public static string slideInFromLeft = "SlideInFromLeft";
        public static string slideInFromRight = "SlideInFromRight";
    }

    [HideInInspector]
    public Vector3 position0; // Below slot 1
    //--------------------------------------
    // KEY POINTS
    //--------------------------------------
    [HideInInspector]
    public Vector3 position1;
    [HideInInspector]
    public Vector3 position2;
    [HideInInspector]
    public Vector3 position3; // Middle
    [HideInInspector]
    public Vector3 position4;
    [HideInInspector]
    public Vector3 position5;

    //--------------------------------------
    // BUTTON IMAGE SWITCH
    //--------------------------------------
    public Button watchAdButton;
    public Image watchAdImage;
    public Sprite watchAdImageDisabled;
    public Sprite watchAdImageEnabled;
    public Button viewReplayButton;

    /// <summary>
    /// Every action started since the last HideBars; read only by HideBars to cancel the unstarted
    /// ones.
    /// </summary>
    private List<SlideAction> actions;

    void Awake()
    {
        actions = new List<SlideAction>(3);
        bars = new[] { viewReplayBar, winPrizesBar, scoreBar, watchAdBar, missionCompleteBar };
    }
	
	void Start ()
    {
        Debug.Log("Everyplay banner: gotVideo = " + GameManager.Instance.EveryplayManager.GotVideo + " IsEnabled = "
            + GameManager.Instance.EveryplayManager.IsEnabled);
        
        // The replay button's interactability is set once at Start from the replay manager.
        if(GameManager.Instance.EveryplayManager.IsEnabled)
        {
            viewReplayButton.interactable = true;
        }
        else
        {
            viewReplayButton.interactable = false;
        }

        // There are two 'real bars' in each position level
        // the intersection between them is the key position

        // How high is the canvas?
        var height = canvasObj.GetComponent<RectTransform>().sizeDelta.y;

        // The bottom position of the lower bar
        var initial = height * 0.35f;

        // The top position of the top bar
        var final = height * 0.9f;

        // Value of each bar position
        var offset = (final - initial) / 3;

        // E.g. height 1000: initial 350, final 900, offset 183.33, so position1 = 350, position3 =
        // 533.33, position5 = 716.67; position2 = 441.67, position4 = 625 are the midpoints, and
        // position0 = 350 - 91.67 × 1.5 = 212.5. Position5 ends at initial + 2 × offset, not at
        // final.
        position1 = new Vector2(0, initial);
        position3 = new Vector2(0, initial + (offset));
        position5 = new Vector2(0, initial + (offset * 2));
        
        position2 = position1 + (position3 - position1) / 2;
        position4 = position3 + (position5 - position3) / 2;
        
        position0 = new Vector2(0, initial - ((position2.y - position1.y) * 1.5f));

        // Start all bars off the screen
        HideBars();
    }

    void OnEnable()
    {
        BaseScene.GameStateChanged += GameStateChanged;
    }


    void OnDisable()
    {
        BaseScene.GameStateChanged -= GameStateChanged;
    }

	/// <summary>
	/// The coroutine runs on this panel, so disabling the panel stops any pending slide.
	/// </summary>
	public void RunSlideAction(SlideAction slideAction)
	{
		actions.Add(slideAction);
		StartCoroutine(slideAction.Run());
	}

    // Start all bars off the screen
    void HideBars()
    {
        foreach (var action in actions)
        {
            // Cancel only sets a flag: the coroutine still waits out its delay and then does
            // nothing. Started actions are not touched; their bars are simply deactivated below.
            if (!action.HasStarted) 
            {
                action.Cancel();
            }
        }
        actions.Clear();
    	winPrizesBar.gameObject.SetActive(false);
    	watchAdBar.gameObject.SetActive(false);
    	viewReplayBar.gameObject.SetActive(false);
      
        scoreBar.gameObject.SetActive(false);
        missionCompleteBar.gameObject.SetActive(false);
    }

    private void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch(gameStateEvent)
        {
            // Only RoundStarted matters here: it clears the previous round's bars.
            case GameStateEvent.RoundStarted:
                HideBars();
            break;
            case GameStateEvent.RoundEnded:
                break;
            case GameStateEvent.GameStarted:
                break;
            case GameStateEvent.GameEnded:
                break;
        }
    }

	/// <summary>
	///  SLIDE ACTION
	/// </summary>
	public class SlideAction 
	{
        /// <summary>
        /// Set true once the delay has passed without a cancel; HideBars uses it to skip actions
        /// that are already running.
        /// </summary>
        public bool HasStarted { get; private set; }
        private GameObject target;
		private string animation;
		private float delay;
		private Vector3 position;
        private bool canceled;

        /// <summary>
        /// The target must carry a CanvasGroup, a RectTransform and an Animator, which Run fetches.
        /// </summary>
        public SlideAction(Slider target, string animation, float delay, Vector3 position) 
		{
			this.target = target.gameObject;
			this.animation = animation;
			this.delay = delay;
			this.position = position;
            HasStarted = false;
            canceled = false;
		}

		public IEnumerator Run()
		{
			// Scaled-time wait, so a slide waits longer while Time.timeScale is low and does not
			// start while it is 0.
			yield return new WaitForSeconds(delay);
            if(!canceled)
            {
                HasStarted = true;
                var canvasGroup = target.GetComponent<CanvasGroup>();

            	// Activating first runs Slider.OnEnable, applying its Init values; alpha 0 hides
            	// the bar at its target spot until the trigger fires at the end of the frame, and
            	// alpha returns to 1 on the next frame.
            	target.SetActive(true);
            	target.GetComponent<RectTransform>().anchoredPosition = position;
            	canvasGroup.alpha = 0;
            	yield return new WaitForEndOfFrame();
            	target.GetComponent<Animator>().SetTrigger(animation);
            	yield return 0;
            	canvasGroup.alpha = 1;
            }
		}

		public void Cancel()
		{
			canceled = true;
		}
	}
}
