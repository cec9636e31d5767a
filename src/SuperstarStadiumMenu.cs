/*
 * A menu screen that sends an analytics event on entry and, within a fixed calendar window, marks
 * the festive calendar guide item as seen.
 */
using System;
using UnityEngine;

public class SuperstarStadiumMenu : MenuScreenBase 
{
	#region PUBLIC METHODS

	public override void WillEnterMenu()
	{
		base.WillEnterMenu();
	}

	public override void TransitionToPreviousScreen()
	{
		base.TransitionToPreviousScreen();
	}

	public override void DidEnterMenu()
	{
		base.DidEnterMenu();

		AnalyticsController.GameAnalyticsDesignEvent(new[]
		                                             {
			                                             "Menu",
			                                             "Enter",
			                                             "SuperstarStadiumMenu"
		                                             });

		// Both bounds are inclusive and are compared against the date part of GameManager's today,
		// so the whole of the last day counts.
		DateTime start = new DateTime(2016, 12, 1);
		DateTime end = new DateTime(2016, 12, 31);

		DateTime current = GameManager.Instance.today.Date;

		if (current >= start && current <= end)
		{
			GameManager.Instance.PlayerData.seenGuideItems.Add("festive-calendar-seen");
		}
	}

	#endregion

	#region PROTECTED METHODS

	protected override void Start()
	{
		base.Start();
	}

	public override void Show() 
	{ 
		base.Show(); 
	}

	#endregion
}
