using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Lets testers change the game's notion of today; both actions reload the Menu scene so the new
/// date takes effect.
/// </summary>
public class DebugToolsDatePicker : MonoBehaviour {

    public DebugToolsNumberSelector day;
    public DebugToolsNumberSelector month;
    public DebugToolsNumberSelector year;

	// Use this for initialization
	void Start () {
        DateTime date = GameManager.Instance.today.Date;
        day.Value = date.Day;
        month.Value = date.Month;
        year.Value = date.Year;
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void SetDate() {
        // A day past the month's end takes its last day, for example 31 with month 2.
        DateTime date = new DateTime(year.Value, month.Value, Math.Min(day.Value, DateTime.DaysInMonth(year.Value, month.Value)));

        GameManager.Instance.today = date;
        SceneManager.LoadScene("Menu");
	}

    public void ResetDate() {
        GameManager.Instance.today = DateTime.Today;
        day.Value = DateTime.Today.Day;
        month.Value = DateTime.Today.Month;
        year.Value = DateTime.Today.Year;

        SceneManager.LoadScene("Menu");
	}

}
