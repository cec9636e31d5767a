/*
 * Chooses this Image's arena map sprite from the current server or device week, using the same
 * week rule as SummerAdventureText.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummerAdventureMap : MonoBehaviour
{
	#region HELPER FIELDS

	public Sprite classicArenaMap;
	public Sprite dinoArenaMap;
	public Sprite alienArenaMap;
	public Sprite halloweenArenaMap;
	public Sprite winterArenaMap;
	public Sprite motordromeArenaMap;
	public Sprite robotArenaMap;

	#endregion

	private void Start()
	{
		Image imageComponent = GetComponent<Image>();
		System.DateTime today = GameManager.Instance.GetServerOrDeviceTime();

		int week = HelperMethods.GetIso8601WeekOfYear(today);
		System.DayOfWeek dayOfWeek = HelperMethods.GetDayOfWeek(today);

		// Monday to Wednesday count as the previous week, so a Wednesday in week 36 still shows
		// week 35's map.
		if (dayOfWeek == System.DayOfWeek.Monday || dayOfWeek == System.DayOfWeek.Tuesday || dayOfWeek == System.DayOfWeek.Wednesday)
		{
			week--;
		}

		if (week == 30)
		{
			imageComponent.sprite = classicArenaMap;
		}
		else if (week == 31)
		{
			imageComponent.sprite = dinoArenaMap;
		}
		else if (week == 32)
		{
			imageComponent.sprite = alienArenaMap;
		}
		else if (week == 33)
		{
			imageComponent.sprite = halloweenArenaMap;
		}
		else if (week == 34)
		{
			imageComponent.sprite = winterArenaMap;
		}
		else if (week == 35)
		{
			imageComponent.sprite = motordromeArenaMap;
		}
		else
		{
			// Any week outside 30 to 35 shows the robot arena map.
			imageComponent.sprite = robotArenaMap;
		}
	}
}
