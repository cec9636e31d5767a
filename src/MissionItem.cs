/*
 * Drives one mission card in a mission ring, showing its name, description, coin prize, chest
 * state, gift and key badges and color from the assigned mission and the GameManager's progress
 * data. Callers set mission, locked and id before Start, which snaps the card to its size and
 * color; ResetCardInfo refills the texts and decorations whenever the data changes. Highlight sets
 * a target scale that Update eases toward each frame, and it decides whether the skip button
 * appears. SkipButtonSelected opens either a rewarded-ad offer or an info popup, blocking ring
 * touches until a popup button is pressed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour {

	private const bool HIDE_REWARDS = false;
	private const bool DISABLE_SCREEN_STATIC = true;

	public int id = 0;
	
	[HideInInspector]
	public Serializer.Mission mission = null;
	[HideInInspector]
	public bool locked = false;
	
	/// <summary>
	/// Assigned in the inspector; most of these are null-checked before use, but staticEffect,
	/// borderEffect and the gift/key objects are used directly and must be set.
	/// </summary>
	public Text nameText, descriptionText, closedPrizeText, openPrizeText, indexText;
	public GameObject closedChest, openChest, openChestTop;
	public GameObject lockIcon;
	public GameObject giftBase, keyBase, gift, key, giftCheckMark, keyCheckMark;

	public GameObject staticEffect;
	public GameObject borderEffect;
	public GameObject goldenBorder;

	public GameObject normalCardBase;
	public GameObject hcCardBase;

	public Sprite normalKeyBaseSprite;
	public Sprite normalGiftBaseSprite;
	public Sprite hcKeyBaseSprite;
	public Sprite hcGiftBaseSprite;

	public GameObject goldenChest;
	public GameObject goldenRibbonCard;
	
	public float fullSize  = 1.0f;
	public float normalSize = 0.7f;
	/// <summary>
	/// Scale of the first child (_content); Update moves it toward _targetSize at _scaleSpeed units
	/// per second.
	/// </summary>
	private float _currentSize = 0.7f;
	private float _scaleSpeed = 5.0f;
	private float _targetSize = 0.7f;

	protected Canvas _canvas;

	private GameObject _content;
	private Image _image;
	
	private bool _highlighted = false;

    public GameObject skipButton;
	public bool staticContent = false;

	[HideInInspector]
	public Button playMissionButton;

	/// <summary>
	/// True when this card's mission is the last entry in the current pool's missions list, which
	/// hides the skip button.
	/// </summary>
	private bool _lastMission = false;

	void Awake () {
		_image = GetComponentInChildren<Image>();
	}
	
	// Use this for initialization
	void Start () {
		// A separate Canvas with overrideSorting lets this card set its own draw order, and the
		// GraphicRaycaster added below lets its buttons receive clicks through that canvas.
		_canvas = gameObject.AddComponent<Canvas>();
		_canvas.overrideSorting = true;

		_content = transform.GetChild( 0 ).gameObject;

		if(nameText != null){
			nameText.font = LocalizationManager.Instance.GetCurrentFontFamily();
		}
		if(descriptionText != null){
			descriptionText.font = LocalizationManager.Instance.GetCurrentFontFamily();
		}

		// Completion is read from two sources: ids at or above 20000 ask IsDailyMissionCompleted,
		// all others look in the pool's finishedMissionIds. The same check is repeated in
		// ResetCardInfo and SetDecorations.
		GameManager gm = GameManager.Instance;
		bool missionCompleted = false;
		if (mission != null) {
			if (mission.id >= 20000) {
				missionCompleted = gm.IsDailyMissionCompleted(mission);
			} else if (gm.CurrentMissionPool != null) {
				if (gm.CurrentMissionPool.finishedMissionIds.Contains(mission.id)) {
					missionCompleted = true;
				}
			}
		}

		// Compared by reference, so only the exact object stored last in the pool matches.
		_lastMission = mission != null && gm.CurrentMissionPool != null && gm.CurrentMissionPool.missions[gm.CurrentMissionPool.missions.Count-1] == mission;

		gameObject.AddComponent<GraphicRaycaster>();

		// Reapplies any highlight set before Start, then snaps the scale so the card starts at its
		// target size instead of animating there.
		Highlight (_highlighted);

		_currentSize = _targetSize;
		_content.transform.localScale = new Vector3 (_currentSize, _currentSize, 1.0f);

		staticEffect.SetActive (false);
		Animator anim = staticEffect.GetComponent<Animator> ();
		if (anim != null) {
			// Restarts the current state at a random time within its length, so cards sharing this
			// animation are out of phase.
			anim.Play (anim.GetCurrentAnimatorStateInfo (0).fullPathHash, 0, UnityEngine.Random.Range(0f,anim.GetCurrentAnimatorStateInfo(0).length));
		}

		// Color priority: locked red, then completed green, then purple for ids at or above 20000,
		// else blue.
		if (!staticContent && mission != null) {
			//Locked
			if (locked) {
				SetCardColor (new Color (215.0f / 255.0f, 16.0f / 255.0f, 23.0f / 255.0f)); //Red
		
			//Open
			} else if (missionCompleted) {
				SetCardColor (new Color (0.0f / 255.0f, 215.0f / 255.0f, 132.0f / 255.0f)); //Green
		
			//Closed
			} else if (mission.id >= 20000) {
				SetCardColor (new Color (205.0f / 255.0f, 136.0f / 255.0f, 241.0f / 255.0f)); //Purple
			} else {
				SetCardColor (new Color (25.0f / 255.0f, 111.0f / 255.0f, 181.0f / 255.0f)); //Blue
			}
		
			SetDecorations ();
		}
	}

	/// <summary>
	/// Refreshes texts, color, prize and chest state from the current mission and locked flag;
	/// returns at once for staticContent cards.
	/// </summary>
	public void ResetCardInfo() {

		if (staticContent) {
			return;
		}

		bool missionCompleted = false;
		if (mission != null) {
			if (mission.id >= 20000) {
				missionCompleted = GameManager.Instance.IsDailyMissionCompleted (mission);
			} else if (GameManager.Instance.CurrentMissionPool != null) {
				if (GameManager.Instance.CurrentMissionPool.finishedMissionIds.Contains (mission.id)) {
					missionCompleted = true;
				}
			}
		}

		// A locked card shows the localized "locked" title and hides the description, even when
		// mission is null.
		if(locked){
			nameText.text = LocalizationManager.Instance.GetString("locked");
			descriptionText.gameObject.SetActive (false);
			SetCardColor(new Color(215f/255.0f, 16.0f/255.0f, 23.0f/255.0f)); //Red

			if (lockIcon != null) {
				lockIcon.SetActive(true);
			}

		} else if (mission != null) {
			nameText.text = LocalizationManager.Instance.GetString(mission.missionName);
			// Replacement strings, when present, are substituted into the localized description
			// via GetFormattedString.
			if(mission.missionDescriptionReplaceStrings != null && descriptionText != null) {
				descriptionText.gameObject.SetActive (true);
				descriptionText.text = LocalizationManager.Instance.GetFormattedString(mission.missionDescription, mission.missionDescriptionReplaceStrings);
			} else if (descriptionText != null) {
				descriptionText.gameObject.SetActive (true);
				descriptionText.text = LocalizationManager.Instance.GetString(mission.missionDescription);
			}
			if(missionCompleted){
				SetCardColor(new Color(0.0f/255.0f, 215.0f/255.0f, 132.0f/255.0f)); //Green
			} else if (mission.id >= 20000) {
				SetCardColor(new Color(205f/255.0f, 136.0f/255.0f, 241.0f/255.0f)); //Purple
			} else {
				SetCardColor(new Color(25f/255.0f, 111.0f/255.0f, 181.0f/255.0f)); //Blue
			}

			if (lockIcon != null) {
				lockIcon.SetActive(false);
			}
		}
		
		if (mission != null) {
			// Prize is the base reward times GetRewardMultiplier; completed missions use the
			// completed-reward amount. For example, 40 coins with multiplier 2 shows "100"...
			// rather, shows "80" on both prize texts.
			int prizeAmount = missionCompleted ? mission.CoinRewardAmountForCompletedMission() * GameManager.Instance.GetRewardMultiplier() : mission.CoinRewardAmount() * GameManager.Instance.GetRewardMultiplier();
			
			if (openPrizeText != null) {
				openPrizeText.text = prizeAmount.ToString ();
			}
			if (closedPrizeText != null) {
				closedPrizeText.text = prizeAmount.ToString ();
			}
			
			// The open chest appears only for a completed mission whose reward is not yet
			// collected; every other case shows the closed chest.
			if (mission.completed && !mission.rewardCollected) {
				if(closedChest != null){
					closedChest.SetActive (false);
				}
				if (openChest != null && openChestTop != null) {
					openChest.SetActive (true);
					openChestTop.SetActive(true);
				}
			} else {
				if (openChest != null && openChestTop != null) {
					openChest.SetActive (false);
					openChestTop.SetActive (false);
				}
				if(closedChest != null){
					closedChest.SetActive (true);
				}
			}
		}

		SetDecorations ();
	}

	private void SetCardColor (Color c) {
		staticEffect.GetComponent<Image> ().color = c;
		borderEffect.GetComponent<Image> ().color = c;
	}

	/// <summary>
	/// Shows the gift badge when HasGiftReward and the key badge when KeyRewardAmount is above 0,
	/// each swapping its icon for a check mark once completed; epic missions also turn on the
	/// golden border, chest and ribbon.
	/// </summary>
	private void SetDecorations () {
		if (mission == null) {
			return;
		}

		bool missionCompleted = false;
		if (mission != null) {
			if (mission.id >= 20000) {
				missionCompleted = GameManager.Instance.IsDailyMissionCompleted (mission);
			} else if (GameManager.Instance.CurrentMissionPool != null) {
				if (GameManager.Instance.CurrentMissionPool.finishedMissionIds.Contains (mission.id)) {
					missionCompleted = true;
				}
			}
		}

		int keyPrizeAmount = mission.KeyRewardAmount ();

		if (mission.HasGiftReward()) {
			giftBase.SetActive(true);
			if(missionCompleted) {
				gift.SetActive(false);
				giftCheckMark.SetActive(true);
			} else {
				gift.SetActive(true);
				giftCheckMark.SetActive(false);
			}
		} else {
			giftBase.SetActive(false);
		}
		
		if (keyPrizeAmount > 0) {
			keyBase.SetActive(true);
			if(missionCompleted) {
				key.SetActive(false);
				keyCheckMark.SetActive(true);
			} else {
				key.SetActive(true);
				keyCheckMark.SetActive(false);
			}
		} else {
			keyBase.SetActive(false);
		}

		if (mission.epic) {
			goldenBorder.SetActive(true);
			if(goldenChest != null){
				goldenChest.SetActive(true);
			}
			if(goldenRibbonCard != null){
				goldenRibbonCard.SetActive(true);
			}
		} else {
			goldenBorder.SetActive(false);
			if(goldenChest != null){
				goldenChest.SetActive (false);
			}
			if(goldenRibbonCard != null){
				goldenRibbonCard.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Linear easing clamped at the target: at speed 5, growing from 0.7 to 1.0 takes 0.3 / 5 =
	/// 0.06 seconds.
	/// </summary>
	void Update() {
		if (_targetSize > _currentSize) {
			_currentSize += _scaleSpeed * Time.deltaTime;
			if(_currentSize > _targetSize){
				_currentSize = _targetSize;
			}
			_content.transform.localScale = new Vector3(_currentSize,_currentSize,1.0f);

		} else if(_targetSize < _currentSize){
			_currentSize -= _scaleSpeed * Time.deltaTime;
			if(_currentSize < _targetSize){
				_currentSize = _targetSize;
			}
			_content.transform.localScale = new Vector3(_currentSize,_currentSize,1.0f);
		}
	}
	
	public void Highlight(bool highlight){
		_highlighted = highlight;
		// Without an Image child (found in Awake) the call only records the flag and leaves the
		// target size unchanged.
		if (_image == null) {
			return;
		}
		
		if(highlight){
			_targetSize = fullSize;
			staticEffect.SetActive(false);
			// The skip button needs an unlocked, unfinished, non-last mission, and this card's id
			// must be the highest unlocked index: missionsUnlocked - 1 for mission ids below
			// 10000, hardcoreMissionsUnlocked - 1 for ids above 10000.
			if (!locked && skipButton != null && mission != null && !GameManager.Instance.CurrentMissionPool.finishedMissionIds.Contains(mission.id) && !_lastMission) {
				if(mission.id<10000 && id == GameManager.Instance.CurrentMissionPool.missionsUnlocked - 1) {
					skipButton.SetActive(true);
				} else if(mission.id>10000 && id == GameManager.Instance.CurrentMissionPool.hardcoreMissionsUnlocked - 1)  {
					skipButton.SetActive(true);
				}
			} else if (skipButton != null) {
				skipButton.SetActive(false);
			}
		}else{
			_targetSize = normalSize;
			staticEffect.SetActive(false);
			if(skipButton != null){
				skipButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A skip is allowed only once nextMissionSkipTime lies before now. Ring touches are disabled
	/// and pending touches cancelled while either popup is shown; each button delegate hides its
	/// popup and turns touches back on.
	/// </summary>
	public void SkipButtonSelected(){
		MenuHandler mh = GetComponentInParent<MenuHandler>();
		MissionRingView mrw = GetComponentInParent<MissionRingView>();
		if(GameManager.Instance.PlayerData.nextMissionSkipTime.CompareTo(DateTime.Now) < 0){
			Popup skipPopUp = mh.GetPopup (Utils.Popups.SkipMissionPopup);
			Popup.BtnDelegate cancelDelegate = () => {
				skipPopUp.Hide ();
				mrw.touchEnabled = true;
			};
			Popup.BtnDelegate okDelegate = () => {
				skipPopUp.Hide ();
				SuperSonicHelper supersonic = GameObject.FindGameObjectWithTag ("Supersonic").GetComponent<SuperSonicHelper> ();
				// The skip itself is not applied here; the rewarded video is requested with
				// AdRewardType.SkipMission.
				supersonic.ShowRewardedVideo (Utils.AdRewardType.SkipMission, "MissionSkip", 0, 0);
				mrw.touchEnabled = true;
			};
			mrw.touchEnabled = false;
			mrw.CancelAllTouches();
			skipPopUp.Init (LocalizationManager.Instance.GetString ("skip_mission"), LocalizationManager.Instance.GetString ("watch_ad_to_skip"), string.Empty, string.Empty, string.Empty, null, Vector2.zero, cancelDelegate, okDelegate);
			mh.ShowPopup (skipPopUp,false);
		} else {
			Popup infoPopUp = mh.GetPopup (Utils.Popups.Info);

			mrw.touchEnabled = false;
			Popup.BtnDelegate okDelegate = () => {
				infoPopUp.Hide ();
				mrw.touchEnabled = true;
			};
			mrw.CancelAllTouches();
			infoPopUp.Init (LocalizationManager.Instance.GetString ("whoops"), LocalizationManager.Instance.GetString ("already_skipped"), string.Empty, string.Empty, string.Empty, null, Vector2.zero, okDelegate, null);
			mh.ShowPopup (infoPopUp, false);
		}
	}
}
