/*
 * Two-tap quit for an online match. The first tap arms the button for activeDuration seconds,
 * swaps to the active sprites and shows the localized quit text. A second tap within that window
 * flags the disconnection as self-made, notifies the opponent, schedules the host or client to
 * stop after 0.5 seconds, and returns through the parent GameUI. Update disarms the button when
 * the timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using GooglePlayGames;

public class MultiplayerQuitButton : MonoBehaviour
{
	#region FIELDS

    public Sprite quitInactiveUp;
    public Sprite quitInactiveDown;

    public Sprite quitActiveUp;
    public Sprite quitActiveDown;

    public Text quitText;
    public Image targetImage;

	//Private
	private bool 	_isActivated;
	private float 	_timer;

	//Public
	public float 	activeDuration = 2;

	#endregion

	#region METHODS
    // Use this for initialization
    void Start()
    {
        SetInactiveSprites();
        quitText.text = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {
	    if (_isActivated)
	    {
		    if (_timer <= 0)
		    {
                SetInactiveSprites();
                quitText.text = string.Empty;
		    	_isActivated = false;
		    }
		    else
		    {
		    	// Unscaled time keeps the countdown running even when timeScale is 0. With the
		    	// default of 2, the button disarms about two real seconds after the first tap.
		    	_timer -= Time.unscaledDeltaTime;
            }
	    }
    }

	// Here is where quit if the double click works
	public void OnClick()
	{
		if (_isActivated)
		{
			// This is set first so the two-player menu does not show an opponent-left message
			// afterward.
			MyNetworkManager.disconnectionInfo.disconnectedMyself = true;

			if (NetworkServer.active)
			{
				// A host tells the opponent through an RPC and a client through a command; in both
				// cases the matching stop method is invoked by name after 0.5 seconds.
				GameManager.Instance.multiplayerSettings.player.CallRpcOpponentLeft(false);
				NetworkManager.singleton.Invoke("StopHost", 0.5f);
			}
			else if (NetworkClient.active)
			{
				GameManager.Instance.multiplayerSettings.player.CallCmdOpponentLeft(false);
				NetworkManager.singleton.Invoke("StopClient", 0.5f);
			}

		    GetComponentInParent<GameUI>().OnClickBack();
		}
		else
		{
            SetActiveSprites();
			_timer = activeDuration;
            quitText.text = LocalizationManager.Instance.GetString("quit");
			_isActivated = true;
		}
	}

    /// <summary>
    /// Only the button's pressed sprite and the displayed image change; the other sprite-state
    /// entries keep their values.
    /// </summary>
    private void SetInactiveSprites()
    {
        Button button = gameObject.GetComponent<Button>();
        SpriteState spriteState = button.spriteState;
        spriteState.pressedSprite = quitInactiveDown;

        button.spriteState = spriteState;
        targetImage.sprite = quitInactiveUp;
        
    }

    private void SetActiveSprites()
    {
        Button button = gameObject.GetComponent<Button>();
        SpriteState spriteState = button.spriteState;
        spriteState.pressedSprite = quitActiveDown;

        button.spriteState = spriteState;
        targetImage.sprite = quitActiveUp;
    }

	#endregion
}
