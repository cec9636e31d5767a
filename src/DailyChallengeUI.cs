/*
 * Runs the daily challenge pop-up before a match against the AI. It reads the current challenge
 * from the game manager, fills the title, description, prize and progress labels, and shows or
 * hides the panel through the animator's "show" bool. When the challenge is already met, the
 * description becomes a countdown to the deadline that is rewritten about once a second. Once the
 * deadline has passed, the game manager is asked to update the challenge and the panel is filled
 * again from the result. Awake also decides whether the extra football popup appears, counting
 * each showing and sending analytics events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DailyChallengeUI : MonoBehaviour
{
	public Animator popUpAnimator;
	/// <summary>
	/// Hash of the animator's "show" bool, computed once in Awake. Every show and hide call sets
	/// this one parameter.
	/// </summary>
	private int _showParam;
	public Text progressText;
	public LocalizedLabel challengeTitleText;
	public LocalizedLabel challengeNameText;
	public LocalizedLabel challengeDescriptionText;
	public Text prizeText;
	public GameObject prizeImage;
	public GameObject extraPopup;
	public float timeToShow = 2f;
	/// <summary>
	/// Handle of the running countdown coroutine, kept so that a refresh can stop the previous loop
	/// before it starts a new one.
	/// </summary>
	private Coroutine _timeField;

	void Awake()
	{
		_showParam = Animator.StringToHash("show");
		if (extraPopup != null) {
			// Four conditions must all hold: football mode, the game manager's counter below 3,
			// the campaign enabled, and the click key not yet recorded
			// (SimplePopup.SportsCrossPromoSelected adds it). Each showing adds one to the
			// counter, so counts 0, 1 and 2 pass and the next check hides the popup.
			if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Football
					&& GameManager.Instance.footballCrossPromoCounter < 3
					&& GameManager.Instance.ShouldShowCampaign("SportsSoccerPopup")
					&& !GameManager.Instance.PlayerData.seenGuideItems.Contains("SportsSoccerPopupClick")) {
				extraPopup.SetActive(true);
				GameManager.Instance.footballCrossPromoCounter++;
				AnalyticsController.GameAnalyticsDesignEvent(new string[]{ "Crosspromo", "Shown", "SportsSoccerPopup", GameManager.Instance.PlayerData.countryCode });
				AnalyticsController.FlurryEvent("CROSSPROMO_SHOWN", new Dictionary<string,string> { {"campaign","SportsSoccerPopup"}, {"country",GameManager.Instance.PlayerData.countryCode} });
			} else {
				extraPopup.SetActive(false);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		GameManager gman = GameManager.Instance;
		// With an active mission the pop-up stays hidden. Otherwise it appears only when player
		// two is AI and a challenge exists.
		if (gman.currentMission != null && gman.currentMission.active) {

		} else {
			if (gman.matchSettings.p2AIOn && gman.CurrentDailyChallenge != null) {
				ShowDailyChallengePopUp();
			}
		}
	}

	public void ShowDailyChallengePopUp()
	{
		GameManager gman = GameManager.Instance;
		// The challenge counts as done once status reaches the requirement, e.g. status 5 against
		// requirement 5.
		bool challengeCompleted = gman.CurrentDailyChallenge.status >= gman.CurrentDailyChallenge.requirement;
		RefreshContent(challengeCompleted);
		popUpAnimator.SetBool(_showParam, true);
	}

	void RefreshContent(bool challengeCompleted)
	{
		// In the completed case the prize and progress are hidden and the description label shows
		// the time left until the deadline.
		if (challengeCompleted) {
			challengeTitleText.SetKey("daily_challenge_complete");

			prizeText.gameObject.SetActive(false);
			prizeImage.SetActive(false);
			progressText.gameObject.SetActive(false);
			SetTimerLabel();
			// One loop at a time; it ends once the next challenge has replaced the completed one.
			if (_timeField != null) StopCoroutine(_timeField);
			_timeField = StartCoroutine(UpdateTimeField());
		} else {
			challengeTitleText.SetKey("daily_challenge");
			// Each replace entry is itself a localization key. It is translated first, and the
			// results become the format arguments of the description.
			if (GameManager.Instance.CurrentDailyChallenge.descriptionReplaceStrings != null){

				string[] replaceStrings = new string[GameManager.Instance.CurrentDailyChallenge.descriptionReplaceStrings.Length];

				for(int i = 0; i < GameManager.Instance.CurrentDailyChallenge.descriptionReplaceStrings.Length; i++){
					string stringKey = GameManager.Instance.CurrentDailyChallenge.descriptionReplaceStrings[i];
					replaceStrings[i] = LocalizationManager.Instance.GetString(stringKey);
				}

				challengeDescriptionText.SetKey(GameManager.Instance.CurrentDailyChallenge.descriptionKey, replaceStrings);
			} else{
				challengeDescriptionText.SetKey(GameManager.Instance.CurrentDailyChallenge.descriptionKey);
			}

			// The shown reward is doubled while the open helmet ids contain 999, e.g. 50 coins is
			// displayed as 100. Only the label is affected here.
			if (GameManager.Instance.PlayerData.openHelmetIds.Contains(999)) {
				prizeText.text = (GameManager.Instance.CurrentDailyChallenge.CoinRewardAmount () * 2).ToString ();
			} else {
				prizeText.text = GameManager.Instance.CurrentDailyChallenge.CoinRewardAmount ().ToString ();
			}

			prizeText.gameObject.SetActive(true);
			prizeImage.SetActive(true);

			// Progress reads as "status/requirement", e.g. "3/5".
			progressText.text = GameManager.Instance.CurrentDailyChallenge.status + "/" + GameManager.Instance.CurrentDailyChallenge.requirement;
			progressText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows a just-finished challenge with its own description, its prize and full progress (e.g.
	/// "5/5"), then hides the panel after 4.5 seconds of unscaled time.
	/// </summary>
	public void ShowCompleted()
	{
		challengeTitleText.SetKey("daily_challenge_complete");

		if (GameManager.Instance.CurrentDailyChallenge.descriptionReplaceStrings != null){
			// As in RefreshContent, each replace string is translated first.
			challengeDescriptionText.SetKey(GameManager.Instance.CurrentDailyChallenge.descriptionKey, System.Array.ConvertAll(GameManager.Instance.CurrentDailyChallenge.descriptionReplaceStrings, LocalizationManager.Instance.GetString));
		} else{
			challengeDescriptionText.SetKey(GameManager.Instance.CurrentDailyChallenge.descriptionKey);
		}

		prizeText.text = GameManager.Instance.CurrentDailyChallenge.CoinRewardAmount ().ToString ();
		prizeText.gameObject.SetActive(true);
		prizeImage.SetActive(true);

		progressText.text = GameManager.Instance.CurrentDailyChallenge.requirement + "/" + GameManager.Instance.CurrentDailyChallenge.requirement;
		progressText.gameObject.SetActive(true);

		popUpAnimator.SetBool(_showParam, true);
		StartCoroutine(HideMissionPopUp(4.5f));
	}

	/// <summary>
	/// Performs the same refresh-and-show sequence as ShowDailyChallengePopUp without the checks
	/// made in Start.
	/// </summary>
	public void ShowPopup()
	{
		GameManager gman = GameManager.Instance;
		bool challengeCompleted = gman.CurrentDailyChallenge.status >= gman.CurrentDailyChallenge.requirement;
		RefreshContent(challengeCompleted);
		popUpAnimator.SetBool(_showParam, true);
	}

	/// <summary>
	/// The panel is hidden only under the same conditions in which Start shows it. The extra popup,
	/// when assigned, is asked to play its closing animation.
	/// </summary>
	public void HidePopup()
	{
		GameManager gman = GameManager.Instance;
		if (gman.currentMission != null && gman.currentMission.active) {

		} else {
			if (gman.matchSettings.p2AIOn && gman.CurrentDailyChallenge != null) {
				popUpAnimator.SetBool(_showParam, false);
			}
		}
		if (extraPopup != null) {
			SimplePopup s = extraPopup.GetComponent<SimplePopup>();
			s.ClosePopup();
		}
	}

	/// <summary>
	/// Unscaled frame time is summed, so the delay holds even when Time.timeScale is slowed or
	/// zero.
	/// </summary>
	IEnumerator HideMissionPopUp(float delay)
	{
		float timeElapsed = 0f;
		while (timeElapsed < delay) {
			timeElapsed += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		popUpAnimator.SetBool(_showParam, false);
	}

	IEnumerator UpdateTimeField()
	{
		GameManager gman = GameManager.Instance;
		// The loop ends once the current challenge is no longer met, which happens after
		// SetTimerLabel has brought in a new challenge.
		while (gman.CurrentDailyChallenge.status >= gman.CurrentDailyChallenge.requirement) {
			SetTimerLabel();
			yield return StartCoroutine( CoroutineUtils.WaitForUnscaledSeconds(1f) );
		}
	}

	void SetTimerLabel()
	{
		System.DateTime timeNow = GameManager.Instance.GetServerOrDeviceTime ();
		System.TimeSpan timeDifference;
		// Once the deadline has passed, the game manager updates the challenge and the panel is
		// rebuilt from whatever challenge it now holds. The countdown label is not written on this
		// pass.
		if (System.DateTime.Compare (GameManager.Instance.CurrentDailyChallenge.deadline, timeNow) < 0) {
			timeDifference = System.TimeSpan.Zero;

			GameManager gman = GameManager.Instance;
			gman.UpdateDailyChallenge(false);
			bool challengeCompleted = gman.CurrentDailyChallenge.status >= gman.CurrentDailyChallenge.requirement;
			RefreshContent(challengeCompleted);
			return;
		} else {
			timeDifference = GameManager.Instance.CurrentDailyChallenge.deadline - timeNow;
		}

		// Turning the remaining span into a DateTime lets it be formatted as a clock, e.g. 5 h 3
		// min 9 s left gives "05:03:09".
		System.DateTime roundedHours = new System.DateTime (timeDifference.Ticks);

		string formatString = roundedHours.ToString ("HH:mm:ss");
        string descriptionWithTime = LocalizationManager.Instance.GetFormattedString("new_daily_challenge_in", formatString);

		// The Text is written directly, so the LocalizedLabel's own key is bypassed. A later
		// SetKey or language change overwrites this text until the next tick.
		challengeDescriptionText.gameObject.GetComponent<Text> ().text = descriptionWithTime;
	}
}
