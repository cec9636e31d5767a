/*
 * Sets this Text to a localized weekly summer adventure title, chosen from the current server or
 * device date.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummerAdventureText : MonoBehaviour
{
	private void Start()
	{
		Text textComponent = GetComponent<Text>();
		LocalizationManager localizationManager = LocalizationManager.Instance;
		System.DateTime today = GameManager.Instance.GetServerOrDeviceTime();

		int week = HelperMethods.GetIso8601WeekOfYear(today);
		System.DayOfWeek dayOfWeek = HelperMethods.GetDayOfWeek(today);

		// Monday to Wednesday count as the previous week, so each event week runs from Thursday to
		// Wednesday. For example, a Tuesday in week 31 is treated as week 30.
		if (dayOfWeek == System.DayOfWeek.Monday || dayOfWeek == System.DayOfWeek.Tuesday || dayOfWeek == System.DayOfWeek.Wednesday)
		{
			week--;
		}

		// Weeks 30 to 35 become event weeks 1 to 6, each shown with its localized theme name. Any
		// other week shows the general summer adventure title.
		if (week == 30)
		{
			textComponent.text = localizationManager.GetString("week") + " 1: " + localizationManager.GetString("the_originals");
		}
		else if (week == 31)
		{
			textComponent.text = localizationManager.GetString("week") + " 2: " + localizationManager.GetString("dinosaurs");
		}
		else if (week == 32)
		{
			textComponent.text = localizationManager.GetString("week") + " 3: " + localizationManager.GetString("aliens");
		}
		else if (week == 33)
		{
			textComponent.text = localizationManager.GetString("week") + " 4: " + localizationManager.GetString("halloween");
		}
		else if (week == 34)
		{
			textComponent.text = localizationManager.GetString("week") + " 5: " + localizationManager.GetString("winter");
		}
		else if (week == 35)
		{
			textComponent.text = localizationManager.GetString("week") + " 6: " + localizationManager.GetString("motordrome");
		}
		else
		{
			textComponent.text = localizationManager.GetString("summer_adventure");
		}
	}
}
