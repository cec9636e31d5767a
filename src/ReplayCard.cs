/*
 * Shows a replay thumbnail card for the selected mission and slides and scales it in and out. It
 * keeps one MissionVideoQueryEntry per mission id, each with its own fetcher component added to
 * this GameObject. ShowReplay selects a mission and either shows a finished result at once or
 * starts a query. FetcherCallback shows the card when a query finishes for the mission that is
 * still selected, and the play button opens the stored video URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReplayCard : MonoBehaviour
{

    public AnimationCurve movementEase;
    public float easeSpeed;
	public Vector3 startPos;
	public Vector3 endPos;

    // virality ratio
    public AnimationCurve viralityRatio;

    /// <summary>
    /// -1 after DismissReplayCard means no selection; before any selection it holds 0.
    /// </summary>
    int _selectedMission;
    IEnumerator _movementRoutine;
    Dictionary<int, MissionVideoQueryEntry> _missionReplays;

    

    void Start()
    {
        // ShowReplay may have run first and created it.
        if (_missionReplays == null)
        {
            _missionReplays = new Dictionary<int, MissionVideoQueryEntry>();
        }

        GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            OnPlayButtonOnClick();
        });

        // Today's mission is queried at startup so its video can be ready before it is selected,
        // unless ShowReplay already asked for it.
        Serializer.Mission dailyMission = GameManager.Instance.GetDailyMission(GameManager.Instance.today);
        if (!_missionReplays.ContainsKey(dailyMission.id))
        {
            CreateMissionQueryEntry(dailyMission);
        }
    }

    public void ShowReplay(Serializer.Mission mission)
    {
        if (_missionReplays == null)
        {
            _missionReplays = new Dictionary<int, MissionVideoQueryEntry>();
        }

        if (_missionReplays.ContainsKey(mission.id))
        {
            if (_missionReplays[mission.id].isCompleted)
            {
                // An entry still in flight shows nothing here; FetcherCallback shows it later if
                // the mission is still selected.
                GetComponentInChildren<RawImage>().texture = _missionReplays[mission.id].fetcher.Texture;
                ShowReplayCard(1);
            }
        }
        else
        {
            CreateMissionQueryEntry(mission);
        }

        _selectedMission = mission.id;
    }

    void PlayReplay(string videoUrl)
    {
        Everyplay.PlayVideoWithURL(videoUrl);
    }

    public void CreateMissionQueryEntry(Serializer.Mission mission)
    {
        Debug.Log("creating replay query for " + mission.missionName);
        // Each mission gets its own fetcher component, and this class never removes it.
        EveryplayVideoFetcher fetcher = gameObject.AddComponent<EveryplayVideoFetcher>();
        // Add throws on a duplicate id, so both callers check ContainsKey first.
        _missionReplays.Add(mission.id, new MissionVideoQueryEntry(mission, fetcher, viralityRatio, this));
    }

	public void ShowReplayCard(int direction) {
        // Stops any slide already running so two routines don't move the card at once.
        if (_movementRoutine != null)
            StopCoroutine(_movementRoutine);

        _movementRoutine = MovementRoutine(direction);
        StartCoroutine(_movementRoutine);
    }

    public void DismissReplayCard()
    {
        _selectedMission = -1;
        ShowReplayCard(-1);
    }

    public void FetcherCallback(int missionID)
    {
        Debug.Log("video for mission: " + missionID + " found!");
        // A result for a mission that is no longer selected is only kept in the dictionary.
        if (_selectedMission == missionID)
        {
            Debug.Log("showing replay");
            GetComponentInChildren<RawImage>().texture = _missionReplays[missionID].fetcher.Texture;
            ShowReplayCard(1);
        }
    }

	/// <summary>
	/// Direction 1 moves from the current position to endPos and grows the scale from 0; any
	/// negative direction moves to startPos and shrinks the scale from 1. Progress grows by
	/// deltaTime times easeSpeed, so an easeSpeed of 2 at 60 fps ends after about 30 frames.
	/// </summary>
	IEnumerator MovementRoutine(int direction) {
		bool process = true;

		Vector3 origin = transform.localPosition;
		Vector3 distance = endPos - origin;

		float scale = 0f;

		if(direction < 0) {
			distance = startPos - origin;
			scale = 1f;
		}

		float progress = 0f;

		while(process) {
			progress = progress + (Time.deltaTime * easeSpeed);
			progress = Mathf.Clamp(progress, 0f, 1f);

			// Scale changes at the same speed as progress, clamped to the range 0 to 1.
			scale = scale + (direction * Time.deltaTime * easeSpeed);

			scale = Mathf.Clamp(scale, 0f, 1f);

			float travel = movementEase.Evaluate(progress);

			transform.localPosition = origin + distance * travel;
			
			transform.localScale = new Vector3(scale, scale, scale);

			if(progress >= 1f) {
				process = false;
			}

			yield return new WaitForEndOfFrame();
		}
	}

    public void OnPlayButtonOnClick()
    {
        // If there is no selection, or no entry for it, nothing plays; an entry whose query has
        // not parsed yet passes its VideoUrl as it stands.
        if (_missionReplays.ContainsKey(_selectedMission))
        {
            PlayReplay(_missionReplays[_selectedMission].fetcher.VideoUrl);
        }
    }
}
