/*
 * Sets this object's Text to a localized help string each time it is enabled. A mission's own
 * non-empty helpText key is used first. Otherwise the key is chosen from the game mode, taken from
 * the mission or, outside a mission, from matchSettings. Deathmatch and any mode not listed share
 * the same key.
 */
using UnityEngine;

public class TutorialText : MonoBehaviour {

	void OnEnable () {
        if (GameManager.Instance.currentMission != null)
        {
            // A non-empty helpText is used directly as a localization key; an empty one falls back
            // to the mode-based text.
            if (GameManager.Instance.currentMission.helpText.Length > 0)
            {
                GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString(GameManager.Instance.currentMission.helpText);
            }
            else{
                switch (GameManager.Instance.currentMission.gameMode)
                {
                    case Utils.GameMode.Deathmatch:
                        GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("smash_opponents_head");
                        break;
                    case Utils.GameMode.Koth:
                        GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("koth_help_text");
                        break;
                    case Utils.GameMode.Football:
                        GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("soccer_help_text");
                        break;
                    default:
                        GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("smash_opponents_head");
                        break;
                }
            }
        }
        else
        {
            // With no current mission, the mode comes from the match settings and is logged before
            // the text is chosen.
            Utils.GameMode gameMode = GameManager.Instance.matchSettings.gameMode;
            Debug.Log("Game Mode: "+gameMode.ToString());
            
            switch (gameMode)
            {
                case Utils.GameMode.Deathmatch:
                    GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("smash_opponents_head");
                    break;
                case Utils.GameMode.Koth:
                    GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("koth_help_text");
                    break;
                case Utils.GameMode.Football:
                    GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("soccer_help_text");
                    break;
                default:
                    GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetString("smash_opponents_head");
                    break;
            }
        }
        
	}
}
