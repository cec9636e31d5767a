/*
 * Builds a month view of calendar slots for the game's current date. It also tracks which slot is
 * selected and which daily mission is waiting to be unlocked. Start calls InitCalendar, which lays
 * out a fixed 6x7 grid of prefab instances under this transform. It fills the in-month cells with
 * CalendarSlot components and selects one through the SelectedSlot property.
 * SetPendingDailyMission stores a mission id and its slot, and a later ResolvePendingDailyMission
 * call unlocks that mission, saves the game and refreshes the slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using SimpleJSON;
using System.Globalization;

public class CalendarController : MonoBehaviour
{

	[Header("Slot arrangement")]
	public Vector2 slotsOffSet;
	public Vector2 slotPadding;

	[Header("Calendar elements")]
	public GameObject disabledSlotPrefab;
	public GameObject calendarSlotPrefab;
	public DailyMissionCard dailyMissionCard;
	public SelectedSlot selectedSlotFrame;

	public Text monthText;

	private List<CalendarSlot> _calendarSlots;

	/// <summary>
	/// -1 means no mission is pending; ResolvePendingDailyMission treats any id of zero or below as
	/// unset.
	/// </summary>
	private int pendingDailyMissionID = -1;
	private CalendarSlot pendingSlot = null;

	protected int year, month;

	private CalendarSlot _selectedSlot;

	public CalendarSlot SelectedSlot {
		get
		{
			return _selectedSlot;
		}
		// The setter clears the flag on the previous slot, flags the new one and moves the shared
		// selection frame onto it. The new value is dereferenced, so it must not be null.
		set {
			// disabling selection of previous slot
			if (_selectedSlot != null)
			{
				_selectedSlot.IsSelected = false;
			}

			// enabling selection for new slot
			_selectedSlot = value;
			_selectedSlot.IsSelected = true;

			// move selection frame to selected slot
			selectedSlotFrame.MoveToPosition(_selectedSlot.transform.position);
		}
	}

	protected virtual void Awake()
	{
	}

	// Use this for initialization
	protected virtual void Start()
	{
		InitCalendar();
	}

	protected bool CheckCompletedDailyMissions(DateTime date)
	{
		int offsetFromNow = GameManager.Instance.MissionOffsetForDate(date);
		// A date counts as completed when either its offset or that offset plus 20100 is in the
		// completed list.
		if (GameManager.Instance.PlayerData.completedDailyMissions.Contains(offsetFromNow) ||
			GameManager.Instance.PlayerData.completedDailyMissions.Contains(20100 + offsetFromNow)
			)
		{
			return true;
		}
		return false;
	}
		
	protected string GetMonthName(int month)
	{
		LocalizationManager lm = LocalizationManager.Instance;

		switch (month)
		{
		case 1:
			return lm.GetString("january_month");
		case 2:
			return lm.GetString("february_month");
		case 3:
			return lm.GetString("march_month");
		case 4:
			return lm.GetString("april_month");
		case 5:
			return lm.GetString("may_month");
		case 6:
			return lm.GetString("june_month");
		case 7:
			return lm.GetString("july_month");
		case 8:
			return lm.GetString("august_month");
		case 9:
			return lm.GetString("september_month");
		case 10:
			return lm.GetString("october_month");
		case 11:
			return lm.GetString("november_month");
		case 12:
			return lm.GetString("december_month");

		default:
			break;
		}

		// Any month outside 1 to 12 yields an empty string.
		return string.Empty;
	}

	protected virtual void InitCalendar()
	{
		DateTime today = GameManager.Instance.today;

		JulianCalendar julian = new JulianCalendar();
		int daysInCurrentMonth = julian.GetDaysInMonth(today.Year, today.Month);

		DateTime currentMonth = new DateTime(today.Year, today.Month, 1);

		// DayOfWeek counts from Sunday as 0, so this is the number of leading disabled cells
		// before day 1.
		int firstMonthOffset = (int)currentMonth.DayOfWeek;

		monthText.text = GetMonthName(today.Month);

		// daysPassed is the day number that the next enabled slot will get.
		int daysPassed = 1;

		// weekDaysCount is the 1-based index of the current grid cell, running from 1 to 42.
		int weekDaysCount = 1;

		for (int week = 0; week < 6; week++)
		{
			for (int day = 0; day < 7; day++)
			{

				// Example: a 31-day month starting on Wednesday has an offset of 3. Cells 1 to 3
				// and 35 to 42 are disabled, and cells 4 to 34 get days 1 to 31.
				if (weekDaysCount <= firstMonthOffset || weekDaysCount > daysInCurrentMonth + firstMonthOffset)
				{
					GameObject slotInstance = Instantiate(disabledSlotPrefab, Vector3.zero, Quaternion.identity, transform);
					// Columns step right by slotPadding.x and rows step down by slotPadding.y,
					// both measured from slotsOffSet.
					slotInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(slotsOffSet.x + slotPadding.x * day, slotsOffSet.y - slotPadding.y * week);
				}
				else
				{
					GameObject slotInstance = Instantiate(calendarSlotPrefab, Vector3.zero, Quaternion.identity, transform);
					slotInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(slotsOffSet.x + slotPadding.x * day, slotsOffSet.y - slotPadding.y * week);

					CalendarSlot slot = slotInstance.GetComponent<CalendarSlot>();
					slot.InitSlot(new DateTime(today.Year, today.Month, daysPassed));

					// A stored selectedDailyMission is matched against the day number and takes
					// priority. Today is selected only when that value is negative.
					if (GameManager.Instance.selectedDailyMission == daysPassed)
					{
						slot.IsSelected = true;
						 SelectedSlot = slot;
					}
					else if(daysPassed == today.Day && GameManager.Instance.selectedDailyMission < 0)
					{
						slot.IsSelected = true;
						SelectedSlot = slot;
					}
					daysPassed++;
				}
					
				weekDaysCount++;
			}
		}
	}
		
	public void ResolvePendingDailyMission()
	{
		// Without a prior SetPendingDailyMission call with a positive id, nothing is unlocked and
		// only an error is logged.
		if (pendingDailyMissionID > 0)
		{
			// unlock given daily mission
			GameManager.Instance.PlayerData.unlockedDailyMissions.Add(pendingDailyMissionID);
			GameManager.Instance.SaveGame();

			// refresh missions calendar slot
			if (pendingSlot != null)
			{
				pendingSlot.RefreshSlot();
			}

			// reset pending mission
			pendingDailyMissionID = -1;
			pendingSlot = null;
		}
		else
		{
			Debug.LogError("ERROR! pending daily mission not set");
		}
	}

	public void SetPendingDailyMission(int missionID, CalendarSlot slot)
	{
		pendingDailyMissionID = missionID;
		pendingSlot = slot;
	}

}
