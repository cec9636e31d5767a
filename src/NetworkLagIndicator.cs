/*
 * Shows a blinking lag icon while the network manager reports problems. Update shows or hides the
 * icon only when NetworkProblemsDetected changes. A coroutine started in OnEnable swaps the icon
 * between two sprites every 40 frames while it is shown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NetworkLagIndicator : MonoBehaviour {
    public GameObject lagIndicatorImageObj;
    public Sprite lagIndicatorImage1;
    public Sprite lagIndicatorImage2;

    private MyNetworkManager myNetworkManager;
    private Image _image;
    private Coroutine _spriteSwitchRoutine;
    /// <summary>
    /// Records whether the icon is shown, so Update calls SetActive only when the state changes.
    /// </summary>
    private bool _showingLagIndicator = false;
	// Use this for initialization
	void Start () {
        myNetworkManager = (MyNetworkManager)MyNetworkManager.singleton;
        _image = lagIndicatorImageObj.GetComponent<Image>();
	}

    void OnEnable()
    {
        lagIndicatorImageObj.SetActive(false);
        _showingLagIndicator = false;
        // Each enable starts with the icon hidden. The coroutine touches _image only after the
        // icon has been shown, which happens in Update after Start has cached _image.
        _spriteSwitchRoutine = StartCoroutine(SwitchSpriteEveryNFrames(40));
    }

    void OnDisable()
    {
        StopCoroutine(_spriteSwitchRoutine);
    }
	
	// Update is called once per frame
	void Update () {
        if (myNetworkManager.NetworkProblemsDetected && !_showingLagIndicator)
        {
            lagIndicatorImageObj.SetActive(true);
            _showingLagIndicator = true;
        }
        else if (!myNetworkManager.NetworkProblemsDetected && _showingLagIndicator)
        {
            lagIndicatorImageObj.SetActive(false);
            _showingLagIndicator = false;
        }
	}

    /// <summary>
    /// frameCount advances only while the icon is shown and is not reset when it is hidden, so a
    /// partial count carries over: with n = 40, a 25-frame showing followed by another showing
    /// swaps the sprite after 15 more frames.
    /// </summary>
    IEnumerator SwitchSpriteEveryNFrames(int n)
    {
        int frameCount = 0;
        while (true)
        {
            yield return null;
            if (_showingLagIndicator)
            {
                frameCount++;
            }
            
            if (frameCount >= n)
            {
                frameCount = 0;
                if (_image.sprite == lagIndicatorImage1)
                {
                    _image.sprite = lagIndicatorImage2;
                }
                else
                {
                    _image.sprite = lagIndicatorImage1;
                }
            }
        }
    }
}
