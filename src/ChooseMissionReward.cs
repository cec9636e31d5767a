/*
 * Runs the end-of-mission coin reward choice: a normal reward and, when a rewarded video can play,
 * a larger "double" option. OnEnable reads the current mission from the GameManager singleton,
 * works out both base amounts and shows them times the reward multiplier. It then either hides the
 * double option and centres the normal one, or starts a sparkle loop over the double one. Each
 * click handler pays out at most once, marks the mission collected, saves, logs analytics and
 * loads the Menu scene. OnDisable restores the layout captured in Awake, so every enable starts
 * from the original anchors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChooseMissionReward : MonoBehaviour
{
    public GameObject sparklePrefab;
    public RectTransform normalRewardParent;
    public GameObject doubleRewardParent;

    public RectTransform doubleRewardCoffin;

    public Text normalRewardText;
    public Text doubleRewardText;
    public Text topic;

    private GameManager _gman;
    /// <summary>
    /// Anchors of the normal reward box as set up in the scene; OnEnable may move it to the centre
    /// and OnDisable puts these values back.
    /// </summary>
    private Vector2 _normalCoffinAnchorMin;
    private Vector2 _normalCoffinAnchorMax;
    private Vector2 _normalButtonAnchorMin;
    private Vector2 _normalButtonAnchorMax;

    /// <summary>
    /// Base amounts before the reward multiplier; both the labels and the click handlers multiply
    /// them by GetRewardMultiplier.
    /// </summary>
    private int _normalReward;
    private int _doubleReward;
    /// <summary>
    /// Set by the first click and never cleared here, so any later click on either button returns
    /// at once for the life of this component.
    /// </summary>
    private bool _rewardCollected = false;

    private Utils.DynamicGameObjectPool sparklePool;

    /// <summary>
    /// When true, the click handlers also call GiveRewards for the mission's other rewards;
    /// OnEnable sets it false only on the repeat-completion path.
    /// </summary>
    private bool _giveAllMissionRewards = true;

    void Awake()
    {
        // Captured in Awake, before any OnEnable has recentred the box.
        _normalCoffinAnchorMin = normalRewardParent.anchorMin;
        _normalCoffinAnchorMax = normalRewardParent.anchorMax;
    }

    void OnEnable()
    {
        _gman = GameManager.Instance;

        // With no active mission the method returns early, leaving the labels and the reward
        // fields as the previous enable left them.
        if (_gman.currentMission == null || !_gman.currentMission.active)
            return;

        if (_gman.CurrentMissionPool != null || (_gman.CurrentMissionPool == null && _gman.currentMission.id >= 20000))
        {
            // Repeat completion: the normal option pays the completed-mission amount, the double
            // option pays the plain amount, and no extra mission rewards are given.
            if (!_gman.missionCompletedForFirstTime)
            {
                _normalReward = _gman.currentMission.CoinRewardAmountForCompletedMission();
                _doubleReward = _gman.currentMission.CoinRewardAmount();
                _giveAllMissionRewards = false;
            }
            else
            {
                _normalReward = _gman.currentMission.CoinRewardAmount();
                _doubleReward = _gman.currentMission.CoinRewardAmountWithAd();
                // Fallback when the mission has no ad amount: normal 10 gives max(20, 30) = 30,
                // normal 25 gives 50.
                if(_doubleReward == 0)
                {
                    _doubleReward = Mathf.Max(_normalReward * 2, 30);
                }
                print(_normalReward + " --- " + _doubleReward);
                // Clears the first-time flag so a later enable takes the repeat-completion path.
                _gman.missionCompletedForFirstTime = false;
                _giveAllMissionRewards = true;
            }
        }
        else
        {
            _normalReward = _gman.currentMission.CoinRewardAmount();
            _doubleReward = _gman.currentMission.CoinRewardAmountWithAd();
            if (_doubleReward == 0)
            {
                _doubleReward = Mathf.Max(_normalReward * 2, 30);
            }
            print(_normalReward + " --- " + _doubleReward);
            _gman.missionCompletedForFirstTime = false;
            _giveAllMissionRewards = true;
        }

        // E.g. a base of 20 with multiplier 2 shows "40", the same product the click handlers
        // credit.
        normalRewardText.text = (_normalReward * _gman.GetRewardMultiplier()).ToString();
        doubleRewardText.text = (_doubleReward * _gman.GetRewardMultiplier()).ToString();
        // No video to play: hide the double option and centre the normal box by setting both x
        // anchors to 0.5 while keeping y.
        if (!Supersonic.Agent.isRewardedVideoAvailable())
        {
            doubleRewardParent.SetActive(false);
            normalRewardParent.anchorMin = new Vector2(0.5f, normalRewardParent.anchorMin.y);
            normalRewardParent.anchorMax = new Vector2(0.5f, normalRewardParent.anchorMax.y);
            topic.text = LocalizationManager.Instance.GetString("your_gift");
        }
        else
        {
            topic.text = LocalizationManager.Instance.GetString("choose_reward");
            StartCoroutine(Sparkle());
        }
    }

    void OnDisable()
    {
        doubleRewardParent.SetActive(true);
        normalRewardParent.anchorMin = _normalCoffinAnchorMin;
        normalRewardParent.anchorMax = _normalCoffinAnchorMax;
        // Ends the Sparkle loop, which otherwise never stops.
        StopAllCoroutines();
    }

    public void OnClickNormalReward()
    {
        if (_rewardCollected)
        {
            return;
        }
        _rewardCollected = true;

        // Coins are credited straight to PlayerData; coinsAwardedFromMission records the same
        // total for other screens to read.
        _gman.PlayerData.coins += _normalReward * _gman.GetRewardMultiplier();
        _gman.coinsAwardedFromMission = _normalReward * _gman.GetRewardMultiplier();

        if (_giveAllMissionRewards)
            _gman.GiveRewards(_gman.currentMission, false);
        _gman.currentMission.rewardCollected = true;
        _gman.SaveGame();

        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Mission", "Reward collected", "Double reward - false" }, 0f);
        AnalyticsController.FlurryEvent("MISSION_REWARD_COLLECTED", new Dictionary<string, string> {
            {"Double reward", "NO"}
        });

        GoToMenu();
    }

    public void OnClickDoubleReward()
    {
        if (_rewardCollected)
        {
            return;
        }
        _rewardCollected = true;

        // Only the normal amount is credited here; the difference is passed unmultiplied to
        // ShowRewardedVideo below, e.g. bases 20 and 40 credit 20 now and pass 20 and 40 to the
        // video helper.
        _gman.PlayerData.coins += _normalReward * _gman.GetRewardMultiplier();
        // Video availability is checked again at click time, and it decides whether the recorded
        // total is the double or the normal one.
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            _gman.coinsAwardedFromMission = _doubleReward * _gman.GetRewardMultiplier();
        }
        else
        {
            _gman.coinsAwardedFromMission = _normalReward * _gman.GetRewardMultiplier();
        }

        if (_giveAllMissionRewards)
            _gman.GiveRewards(_gman.currentMission, false);
        _gman.currentMission.rewardCollected = true;
        _gman.SaveGame();
            
        AnalyticsController.GameAnalyticsDesignEvent(new string[] { "Mission", "Reward collected", "Double reward - true" }, 1f);
        AnalyticsController.FlurryEvent("MISSION_REWARD_COLLECTED", new Dictionary<string, string> {
            {"Double reward", "YES"}
        });

        GameObject.FindGameObjectWithTag("Supersonic").GetComponent<SuperSonicHelper>().ShowRewardedVideo(Utils.AdRewardType.Coins, "DoubleMissionReward", _doubleReward - _normalReward, _doubleReward);

        GoToMenu();
    }

    private void GoToMenu()
    {
        SceneManager.LoadScene("Menu");
        GameManager.Instance.activeScene = Utils.Scenes.Menu;
    }

    private IEnumerator Sparkle()
    {
        // A new pool of sparkle instances is built on each Sparkle start, with doubleRewardCoffin
        // passed as its parent.
        sparklePool = new Utils.DynamicGameObjectPool(sparklePrefab, 10, 2, doubleRewardCoffin);
        while (true)
        {
            // Unscaled wait, so the sparkles keep appearing while Time.timeScale is 0.
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.4f));

            // Integer Random.Range excludes the upper bound, so each sparkle lands -90..89 in x
            // and -60..59 in y from the coffin's anchored position.
            Vector2 sparklePos = doubleRewardCoffin.anchoredPosition + new Vector2(Random.Range(-90, 90), Random.Range(-60, 60));
            GameObject sparkle = sparklePool.AcquireObject();
            RectTransform sparkleTransform = sparkle.GetComponent<RectTransform>();
            sparkleTransform.anchoredPosition = sparklePos;
        }
    }
}
