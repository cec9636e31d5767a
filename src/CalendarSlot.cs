/*
 * Sets up one day cell of a mission calendar. InitSlot looks up that date's mission through
 * GameManager, picks background sprites by the mission's rarity, and sets the theme and state
 * icons from the player's completed and unlocked mission lists. Each slot ends in one of three
 * click modes: video-locked for an earlier day that is neither completed nor unlocked, time-locked
 * for a later day with its button disabled, or open. Clicking a video-locked slot shows a popup
 * whose video choice registers this slot as pending with the parent CalendarController and starts
 * a rewarded video. RefreshSlot clears that lock and opens the slot once the mission id appears in
 * the unlocked list. InitSlot caches _button and _dateText, so it must run before IsSelected, the
 * pointer handlers or RefreshSlot are used.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CalendarSlot : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	[Header("Slot Sprites")]
	public Sprite selectedActive;
	public Sprite selectedPressed;
	public Sprite commonActive;
	public Sprite commonPressed;
	public Sprite commonPassive;
	public Sprite rareActive;
	public Sprite rarePressed;
	public Sprite rarePassive;
	public Sprite legendaryActive;
	public Sprite legendaryPressed;
	public Sprite legendaryPassive;
	public Sprite achievementActive;
	public Sprite achievementPressed;
	public Sprite achievementPassive;

	[Header("Icon Images")]
	[Space(10)]
	public Sprite checkmark;
	public Sprite videoIcon;

	[Header("Slot Elements")]
	[Space(10)]
	public Image themeIcon;
	public Image stateIcon;

	[Header("Slot Graphics")]
	[Space(10)]
	public Sprite inactiveButtonBackground;
	public Sprite rareShine;
	public Sprite legendaryShine;
	public Sprite achievementShine;
	

	public CalendarSlotTheme[] slotThemes;

	[Space(10)]
	DateTime _missionDate;

	bool _isSelected;
	/// <summary>
	/// _isVideoLocked is set by SetSlotState and cleared only by RefreshSlot; _isTimeLocked is set
	/// for days after today and is never cleared.
	/// </summary>
	bool _isVideoLocked, _isTimeLocked;

	Color _origColor;

	/// <summary>
	/// Kept so that deselecting can put the rarity sprites back.
	/// </summary>
	Rarity _rarity;

	Button _button;
	Text _dateText;

	#region Getter and setter
	public bool IsSelected {
		get { return _isSelected; }
		// Selecting builds a new SpriteState with only a pressed sprite, so the disabled sprite is
		// left unset; deselecting re-applies the rarity sprites through SetSlotSprites.
		set {
			var slotImage = GetComponent<Image>();
			if(value == true) {
				SpriteState ss = new SpriteState();
				slotImage.sprite = selectedActive;
				ss.pressedSprite = selectedPressed;
				_button.spriteState = ss;
			}
			else {
				SetSlotSprites(_rarity);
			}
			_isSelected = value;
		}
	}
	#endregion

	#region Button events
	/// <summary>
	/// Undoes OnPointerDown by raising the children 2 units and restoring full white. The children
	/// return to their starting place only if the button was interactable on both the down and the
	/// up event.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData) {
		Button b = GetComponent<Button>();
		if(b.interactable) {
			for(int i = 0;i < transform.childCount;i++) {
				Transform child = transform.GetChild(i);
				child.transform.localPosition += new Vector3(0f, 2f, 0f);
			}
		}

		if(_button.IsInteractable()) {
			themeIcon.color = new Color(1f, 1f, 1f, 1f);
			_dateText.color = new Color(1f, 1f, 1f, 1f);
			stateIcon.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Fakes a press by lowering every child 2 local units and dimming the icons and date text to
	/// half grey.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		Button b = GetComponent<Button>();

		if(b.IsInteractable()) {
			for(int i = 0;i < transform.childCount;i++) {
				Transform child = transform.GetChild(i);
				child.transform.localPosition -= new Vector3(0f, 2f, 0f);
			}
		}

		if(_button.IsInteractable()) {
			themeIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			_dateText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			stateIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
	}
	#endregion

	public void InitSlot(DateTime date) {
		_button = GetComponent<Button>();

		_missionDate = date;

		// Takes the first Text found among this object's children as the day label.
		_dateText = gameObject.GetComponentInChildren<Text>();
		_dateText.text = date.Day.ToString();

        // todays mission will have the same date.day as the slot its in
        Serializer.Mission mission = GameManager.Instance.GetDailyMission(date);
        DateTime today = GameManager.Instance.today;
		// Compares day of month only; for example, a slot for the 15th is a future date when today
		// is the 12th.
		bool isFutureDate = (_missionDate.Day > today.Day);

        _rarity = mission.rarity;
        // The sprites are set before the state because SetSlotState may disable the button, and
        // the disabled sprite must already be in place.
        SetSlotSprites(mission.rarity);
        SetSlotState(mission);
		SetSlotOnClickListener();

		// SetSlotState has already disabled the button for this case; this step also greys the
		// date text.
		if(isFutureDate) {
			_button.interactable = false;
			_dateText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
	}

	/// <summary>
	/// A rarity outside the four cases leaves the image sprite unchanged and assigns an empty
	/// SpriteState.
	/// </summary>
	void SetSlotSprites(Rarity rarity) {
		var slotImage = GetComponent<Image>();
		SpriteState ss = new SpriteState();

		switch(rarity) {
			case Rarity.Common:
				slotImage.sprite = commonActive;
				ss.pressedSprite = commonPressed;
				ss.disabledSprite = commonPassive;
				break;

			case Rarity.Rare:
				slotImage.sprite = rareActive;
				ss.pressedSprite = rarePressed;
				ss.disabledSprite = rarePassive;
				break;

			case Rarity.Legendary:
				slotImage.sprite = legendaryActive;
				ss.pressedSprite = legendaryPressed;
				ss.disabledSprite = legendaryPassive;
				break;

			case Rarity.Achievement:
				slotImage.sprite = achievementActive;
				ss.pressedSprite = achievementPressed;
				ss.disabledSprite = achievementPassive;
				break;
		}

		_button.spriteState = ss;
	}

	void SetSlotState(Serializer.Mission mission) {
        DateTime today = GameManager.Instance.today;

		// The first theme entry that matches wins; if none matches, themeIcon keeps its current
		// sprite.
		for(int i = 0;i < slotThemes.Length;i++) {
			if(mission.missionTheme == slotThemes[i].missionTheme) {
				themeIcon.sprite = slotThemes[i].themeIcon;
				break;
			}
		}

		// Today or an earlier day of the month.
		if(_missionDate.Day <= today.Day) {
			// calc currentstate of the slot
            Serializer.PlayerDataObject pdo = GameManager.Instance.PlayerData;
            // Completion is looked up by the mission's dayOffset, while the unlock check further
            // down uses the mission id.
            if(pdo.completedDailyMissions.Contains(mission.dayOffset)) {
				stateIcon.sprite = checkmark;
			}
			else if(pdo.unlockedDailyMissions.Contains(mission.id)) {
				stateIcon.gameObject.SetActive(false);
			}
			else if(_missionDate.Day < today.Day) {
				stateIcon.sprite = videoIcon;
				_isVideoLocked = true;
			}
			else {
				stateIcon.gameObject.SetActive(false);
			}

			// Applied even when the icon has just been hidden.
			stateIcon.SetNativeSize();
		}
		else {
			// Later day: dark theme icon, time lock, and no clicks.
			themeIcon.color = new Color(0.2f, 0.2f, 0.2f, 1f);

			_isTimeLocked = true;
			stateIcon.gameObject.SetActive(false);

			_button.interactable = false;
		}
	}

	void SetSlotOnClickListener() {
        GetComponent<Button>().onClick.AddListener(() => {
            OnClickSlot();
        });
    }

	/// <summary>
	/// A video-locked slot only shows the unlock popup. Otherwise the slot opens the mission card
	/// unless it is time-locked, and either way it becomes the controller's selected slot.
	/// </summary>
	public void OnClickSlot() {
        if (_isVideoLocked)
        {
            MenuHandler menuHandler = GetComponentInParent<MenuHandler>();
            Popup unlockDailyMissionPopup = menuHandler.GetPopup(Utils.Popups.UnlockDailyMission);

            Popup.BtnDelegate noCallback = delegate
            {
                unlockDailyMissionPopup.Hide();
            };

            // The pending mission id and this slot are registered with the controller before the
            // rewarded video starts.
            Popup.BtnDelegate videoCallback = delegate
            {
                unlockDailyMissionPopup.Hide();
                GetComponentInParent<CalendarController>().SetPendingDailyMission(GameManager.Instance.GetDailyMission(_missionDate).id, this);
                SuperSonicHelper.Instance.ShowRewardedVideo(Utils.AdRewardType.UnlockDailyMission, String.Empty, 0, 0);
            };

            // Only the message text is filled, from the watch_a_video_to_unlock key; the other
            // strings are empty.
            unlockDailyMissionPopup.Init(String.Empty, LocalizationManager.Instance.GetString("watch_a_video_to_unlock"), String.Empty, String.Empty, String.Empty, null, Vector2.zero, noCallback, videoCallback);
            menuHandler.ShowPopup(unlockDailyMissionPopup);
        }
        else
        {
            if (!_isTimeLocked)
            {
                DailyMissionCard dmc = GetComponentInParent<CalendarController>().dailyMissionCard;
                dmc.OpenDailyMissionCard(GameManager.Instance.GetDailyMission(_missionDate));
                // Stores the day of month, not a full date.
                GameManager.Instance.selectedDailyMission = _missionDate.Day;
            }

            GetComponentInParent<CalendarController>().SelectedSlot = this;
        }
	}

    /// <summary>
    /// Does nothing until the mission id is in the unlocked list. Once it is, the lock and icon are
    /// cleared and OnClickSlot takes the open branch, showing the mission card and selecting this
    /// slot.
    /// </summary>
    public void RefreshSlot()
    {
        Serializer.Mission m = GameManager.Instance.GetDailyMission(_missionDate);
        if (GameManager.Instance.PlayerData.unlockedDailyMissions.Contains(m.id))
        {
            _isVideoLocked = false;
            stateIcon.gameObject.SetActive(false);
            OnClickSlot();
        }
    }
}
