using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
	/// <summary>
	/// Waits on the real-time clock, so the wait also ends while timeScale is zero.
	/// </summary>
	public static IEnumerator WaitForUnscaledSeconds(float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
	}
}
