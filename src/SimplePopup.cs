/*
 * Grows its object from zero to its original scale along appearAnimation over 0.6 s as soon as it
 * wakes. After ClosePopup it shrinks along disappearAnimation over 0.3 s and then deactivates, and
 * both run on unscaled time. It also handles the cross-promo tap: it logs analytics, records the
 * key that DailyChallengeUI checks, opens a store link and closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimplePopup : MonoBehaviour {
    public AnimationCurve appearAnimation;
    public AnimationCurve disappearAnimation;

    private float _timer;
    private float _fullTime;
    /// <summary>
    /// 1 while appearing, -1 while disappearing, and 0 when idle. ClosePopup is accepted only at 0.
    /// </summary>
    private int _direction;
    private float _fullScale;

	// Use this for initialization
	void Start () {

	}

    void Awake() {
        _direction = 1;
        // The x scale is remembered as full size, then the object is collapsed to zero until
        // Update grows it.
        _fullScale = transform.localScale.x;
        transform.localScale = new Vector3();
        _fullTime = 0.6f;
        _timer = _fullTime;
    }

	// Update is called once per frame
	void Update () {
        if (_timer > 0f) {
            _timer -= Time.unscaledDeltaTime;
            if (_timer <= 0f) {
                _timer = 0f;
            }
            // Progress runs from 0 to 1, e.g. closing with 0.15 s of 0.3 s left gives p = 0.5.
            float p = 1 - _timer / _fullTime;

            if (_direction > 0) {
                float scale = appearAnimation.Evaluate(p) * _fullScale;
                transform.localScale = new Vector3(scale, scale, 1);
            } else if (_direction < 0) {
                float scale = disappearAnimation.Evaluate(p) * _fullScale;
                transform.localScale = new Vector3(scale, scale, 1);
            }
                
            if (_timer <= 0) {
                if (_direction < 0) {
                    gameObject.SetActive(false);
                }
                _direction = 0;
            }
        }
	}

    public void ClosePopup() {
        // A close request that arrives while the popup is still appearing is dropped.
        if (_direction != 0) return;

        _direction = -1;
        _fullTime = 0.3f;
        _timer = _fullTime;
    }

    public void SportsCrossPromoSelected() {
        string seenGuideItem = "SportsSoccerPopupClick";
        AnalyticsController.GameAnalyticsDesignEvent(new string[]{ "Crosspromo", "Selected", "SportsSoccerPopup", GameManager.Instance.PlayerData.countryCode });
        AnalyticsController.FlurryEvent("CROSSPROMO_SELECTED", new Dictionary<string,string> { {"campaign","SportsSoccerPopup"}, {"country",GameManager.Instance.PlayerData.countryCode} });
        // Recording this key stops DailyChallengeUI.Awake from showing the popup again.
        GameManager.Instance.PlayerData.seenGuideItems.Add(seenGuideItem);
        if (GameManager.Instance.matchSettings.p2AIOn) {
            Application.OpenURL("https://app.appsflyer.com/com.pribevik.driveaheadsports?pid=DA_cross&c=kickoff_scr1P");
        } else {
            Application.OpenURL("https://app.appsflyer.com/com.pribevik.driveaheadsports?pid=DA_cross&c=kickoff_scr2P");
        }
        ClosePopup();
    }
}
