/*
 * Tracks the replay-video query for one mission. The constructor subscribes to the fetcher's
 * DoOnFetchComplete and then starts the query, so completion can't arrive before the handler is in
 * place. The sort order is chosen from the mission's settings and, for daily missions, from how
 * much of the day is left. When the fetcher finishes, the entry is marked completed and the
 * ReplayCard is told the mission id.
 */
using System;
using UnityEngine;

public class MissionVideoQueryEntry
{
    public int missionID;
    public bool isCompleted;
    public EveryplayVideoFetcher fetcher;
    private ReplayCard _replayCard;

    public MissionVideoQueryEntry(Serializer.Mission mission, EveryplayVideoFetcher fetcher, AnimationCurve viralityRatio, ReplayCard replayCard)
    {
        missionID = mission.id;
        this.fetcher = fetcher;
        _replayCard = replayCard;
        SubscribeToFetcher(true);
        GetVideoForMission(mission, viralityRatio);
    }

    /// <summary>
    /// The handler is removed first so that subscribing twice never registers it twice; passing
    /// false leaves it unsubscribed.
    /// </summary>
    public void SubscribeToFetcher(bool subscribe)
    {
        fetcher.DoOnFetchComplete -= OnQueryComplete;
        if (subscribe)
        {
            fetcher.DoOnFetchComplete += OnQueryComplete;
        }
    }

    public void GetVideoForMission(Serializer.Mission mission, AnimationCurve viralityRatio)
    {
        if (mission == null)
            return;

        ReplayVideoRequest request = new ReplayVideoRequest();
        request.limit = 20;
        request.missionId = mission.id;

        // Ids of 20000 and above count as daily missions.
        bool isDailyMission = mission.id >= 20000;
        float randomBestTimeVideoChance = 0.5f;
        // Time-won missions with playerToWinByTime 2, daily missions included, get the three
        // fastest completed runs with a positive game time half of the time.
        if (mission.roundSettingsOverride != null && mission.roundSettingsOverride.winByTime && mission.roundSettingsOverride.playerToWinByTime == 2
            && UnityEngine.Random.Range(0f, 1f) < randomBestTimeVideoChance)
        {
            request.sortElement = ReplayVideoRequest.SortElement.Custom;
            request.customSortElement = "metadata.gameTime";
            request.sortAscending = true;
            request.limit = 3;
            request.filters = "\"metadata.missionCompleted\":\"true\",\"metadata.gameTime\":{\"gt\":\"0\"}";
        }
        else if (isDailyMission)
        { 
            // check some random video from the top entries
            DateTime now = GameManager.Instance.GetServerOrDeviceTime();
            DateTime tommorowMidnight = now.Date.AddDays(1);
            TimeSpan timeUntilMidnight = tommorowMidnight - now;
            Int64 timeDifSeconds = timeUntilMidnight.Ticks / TimeSpan.TicksPerSecond;
            Int64 totalTimeSeconds = 24 * 60 * 60;
            // This is the fraction of the day still left. At 18:00, for example, 21600 of 86400
            // seconds remain, which gives 0.25, and the curve is evaluated at 0.75.
            float dayPart = (float)timeDifSeconds / (float)totalTimeSeconds;
            float ratio = viralityRatio.Evaluate(1.0f - dayPart);

            // Both draws use the same ratio, so views has a chance of ratio², likes
            // ratio·(1−ratio), and newest 1−ratio. With a ratio of 0.8 that gives 0.64, 0.16 and
            // 0.2.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < ratio)
            {
                // get a popular vid
                if (UnityEngine.Random.Range(0.0f, 1.0f) < ratio)
                {
                    // lots of views
                    request.sortElement = ReplayVideoRequest.SortElement.Views;
                }
                else
                {
                    // lots of likes
                    request.sortElement = ReplayVideoRequest.SortElement.Likes;
                }
            }
            else
            {
                // get a new vid
                request.sortElement = ReplayVideoRequest.SortElement.CreatedAt;
            }
        }
        else 
        {
            request.sortElement = ReplayVideoRequest.SortElement.CreatedAt;
        }

        GetVideoForRequest(request);
    }

    public void GetVideoForRequest(ReplayVideoRequest request)
    {
        fetcher.FetchVideoWithFullQuery(request.QueryString());
    }

    /// <summary>
    /// Only flags completion; this class subscribes the parameterless overload instead.
    /// </summary>
    public void OnQueryComplete(EveryplayVideoFetcher fetcher)
    {
        isCompleted = true;
    }

    /// <summary>
    /// Runs as the fetcher's DoOnFetchComplete handler after the thumbnail has loaded.
    /// </summary>
    public void OnQueryComplete()
    {
        isCompleted = true;
        _replayCard.FetcherCallback(missionID);
    }

}
