using UnityEngine;

namespace LocalizationSystem
{
	/// <summary>
	/// In-game overlay; shows the pause text while the game is paused.
	/// </summary>
	public class HudUI : MonoBehaviour
	{
		public GameObject pauseText;

		public void ShowPauseText()
		{
			pauseText.SetActive(true);
		}

		public void HidePauseText()
		{
			pauseText.SetActive(false);
		}
	}
}
