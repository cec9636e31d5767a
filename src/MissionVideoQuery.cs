/*
 * Builds a replay-video query for a mission and passes it to the fetcher component on the same
 * object. When the fetcher reports a finished load, a configured list of components is switched
 * on. OnEnable subscribes to the fetcher's completion event and OnDisable removes the
 * subscription, so the handler runs only while this component is enabled. GetVideoForMission picks
 * the sort order from the kind of mission plus a random roll. GetVideoForRequest turns the request
 * into a query string and sends it.
 */
using UnityEngine;
using Serializer;

public class MissionVideoQuery : MonoBehaviour {
    public MonoBehaviour[] componentsToActivate;
	public AnimationCurve viralityRatio;
	public int testMission = 0;

    private EveryplayVideoFetcher _fetcher;

    void Start()
    {
        // Only debug builds with a positive testMission id issue a query at start; release builds
        // skip this.
        if (Debug.isDebugBuild && testMission > 0)
        {
            GetVideoForMission(GameManager.Instance.resourceManager.GetMission(testMission));
        }
    }


    void OnEnable()
    {
        if (_fetcher == null)
        {
            // The fetcher is looked up once and cached. GetVideoForRequest uses it too, so queries
            // must come after OnEnable has run.
            _fetcher = GetComponent<EveryplayVideoFetcher>();
        }

        _fetcher.LoadComplete += LoadComplete;
    }

    void OnDisable()
    {
        if (_fetcher != null)
        {
            _fetcher.LoadComplete -= LoadComplete;
        }

    }

	public void GetVideoForMission (Mission mission) {
		if (mission == null) return;
		ReplayVideoRequest request = new ReplayVideoRequest();
		request.limit = 20;
		request.missionId = mission.id;
		// Ids of 20000 and above take the time-of-day branch below.
		bool isCurrentMonthly = (mission.id >= 20000);
		float viralitySortRatio = .5f;
		if (mission.roundSettingsOverride != null && mission.roundSettingsOverride.winByTime && mission.roundSettingsOverride.playerToWinByTime == 2
			&& Random.Range (0f, 1f) < viralitySortRatio) {
			request.sortElement = ReplayVideoRequest.SortElement.Custom;
			request.customSortElement = "metadata.gameTime";
			request.sortAscending = true;
			request.limit = 3;
			request.filters = "\"metadata.missionCompleted\":\"true\",\"metadata.gameTime\":{\"gt\":\"0\"}";
		}
		else if (isCurrentMonthly) {
			System.DateTime time = GameManager.Instance.GetServerOrDeviceTime();
			System.DateTime endOfDay = time.Date.AddDays(1);
			System.TimeSpan timeUntilEnd = endOfDay - time;
			long timeUntilEndSeconds = timeUntilEnd.Ticks/System.TimeSpan.TicksPerSecond;
			long dayLengthSeconds = 24*60*60;
			// This is the fraction of the day still left. At 18:00 six hours remain, so the ratio
			// is 0.25 and the curve is evaluated at 0.75; later in the day moves further along the
			// curve.
			float dayLengthRatio = (float)timeUntilEndSeconds/(float)dayLengthSeconds;
			float viralitySort = viralityRatio.Evaluate(1f - dayLengthRatio);
			// With curve value v, the request sorts by views with chance v*v, by likes with
			// v*(1-v), and by creation date with 1-v. For example, v=0.6 gives 0.36, 0.24 and 0.4.
			if (Random.Range (0f, 1f) < viralitySort) {
				if (Random.Range (0f, 1f) < viralitySort)
				{
					request.sortElement = ReplayVideoRequest.SortElement.Views;
				}
				else
				{
					request.sortElement = ReplayVideoRequest.SortElement.Likes;
				}
			}
			else
			{
				request.sortElement = ReplayVideoRequest.SortElement.CreatedAt;
			}
		}
		else {
			request.sortElement = ReplayVideoRequest.SortElement.CreatedAt;
		}
		GetVideoForRequest(request);
	}

    public void GetVideoForRequest(ReplayVideoRequest request) {
		_fetcher.FetchVideoWithFullQuery(request.QueryString());
    }

    private void LoadComplete(EveryplayVideoFetcher fetcher)
    {
        if (componentsToActivate != null)
        {
            foreach (var comp in componentsToActivate)
            {
                comp.enabled = true;
            }
        }
    }
}
