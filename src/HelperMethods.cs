using System;
using System.Globalization;

public static class HelperMethods
{
	/// <summary>
	/// ISO 8601 week: weeks start on Monday and week 1 holds the year's first Thursday.
	/// </summary>
	public static int GetIso8601WeekOfYear(DateTime today)
	{
		return ISOWeek.GetWeekOfYear(today);
	}

	public static DayOfWeek GetDayOfWeek(DateTime today)
	{
		return CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(today);
	}
}
