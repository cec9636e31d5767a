/*
 * Fetches one replay video entry from the Everyplay search API, then its thumbnail.
 * FetchVideoWithQuery or FetchVideoWithFullQuery builds the URL and starts VideoFetch, which
 * downloads JSON and starts the ThreadObject that runs HandleJson. HandleJson picks a random
 * result, stores its fields and sets parseState to 1. Update sees that on the main thread, moves
 * it to 2 and starts ThumbFetch, which downloads the thumbnail, puts it on a RawImage if there is
 * one, and raises LoadComplete and DoOnFetchComplete. The thread object is created in Start, so a
 * fetch needs Start to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class EveryplayVideoFetcher : MonoBehaviour
{
    /// <summary>
    /// Created in Start, started by VideoFetch, and aborted in OnDestroy.
    /// </summary>
    private ThreadObject thread;
    /// <summary>
    /// json is written by VideoFetch before the thread starts; thumbURL and videoId are filled by
    /// HandleJson.
    /// </summary>
    String json, thumbURL, videoId;
    Texture2D texture;

    SimpleJSON.JSONNode node;
    string query;
    string _title;
    string _username;
    string _userId;
    string _videoUrl;

    public String testQuery;
    public static String apiUrl = "https://api.everyplay.com";

    public delegate void LoadCompleteEvent(EveryplayVideoFetcher fetcher);
    public event LoadCompleteEvent LoadComplete;

    public delegate void OnFetchComplete();
    /// <summary>
    /// Starts with a no-op handler, so it has at least one target unless that handler is removed.
    /// </summary>
    public event OnFetchComplete DoOnFetchComplete = delegate { };
    
    void StartThreadedTask()
    {
        thread = new ThreadObject();
        thread.AsyncCall += HandleJson; 
    }


    /// <summary>
    /// For example, query "a=b" with the defaults ends in
    /// "&amp;a=b&amp;limit=10&amp;offset=0&amp;sort=created_at:desc".
    /// </summary>
    public void FetchVideoWithQuery(string query, int limit = 10, int offset = 0, string sort = "created_at:desc")
    {
        this.query = apiUrl + "/search?type=video&game_id=EVERYPLAY_GAME_ID&"+query+ "&limit=" + limit + "&offset=" + offset + "&sort=" + sort;
        StartCoroutine(VideoFetch());
    }

    /// <summary>
    /// The caller's query must carry its own limit and sort terms.
    /// </summary>
    public void FetchVideoWithFullQuery(string query)
    {
        this.query = apiUrl + "/search?type=video&game_id=EVERYPLAY_GAME_ID&" + query;
        StartCoroutine(VideoFetch());
    }

    void Start()
    {
        StartThreadedTask();
    }

    public String Topic { get { return this._title; } }
    public String Username { get { return this._username; } }
    public String UserId { get { return this._userId; } }
    public String VideoId { get { return this.videoId; } }
    public Texture2D Texture { get { return this.texture; } }
    public String VideoUrl { get { return this._videoUrl; } }

    /// <summary>
    /// 0 means idle, 1 means the JSON has been parsed, and 2 means the thumbnail fetch has started.
    /// It is volatile so that Update sees the write made by HandleJson.
    /// </summary>
    volatile int parseState = 0;
    void Update()
    {
        // Hands work back to the main thread, because the coroutine is started from here.
        if (parseState == 1)
        {
            parseState = 2;
            StartCoroutine(ThumbFetch());
        }

    }

    private void OnDestroy()
    {
        if (thread != null)
        {
            thread.Abort();
        }
    }

    int callIndex = 0;

    IEnumerator VideoFetch()
    {
        // Percent-encodes only quotes, braces and spaces; for example, {"gt":"0"} becomes
        // %7B%22gt%22:%220%22%7D.
        query = query.Replace("\"", "%22").Replace("{", "%7B").Replace("}", "%7D").Replace(" ", "%20");
        Debug.Log("EveryplayVideoFetcher starting JSON query: " + query);

        WWW www = new WWW(query);
        yield return www;

        // video Fetch complete
        Debug.Log("EveryplayVideoFetcher received JSON");
        // A failed request leaves nothing to parse.
        json = www.error == null ? www.text : null;
        www.Dispose();
        // The thread starts even after a failed request, and HandleJson then returns early, so no
        // event fires for that fetch.
        thread.Start();
    }

    IEnumerator ThumbFetch()
    {
        // With no thumbnail URL, neither event is raised.
        if (thumbURL == null)
        {
            yield break;
        }

        WWW www = new WWW(thumbURL);
        yield return www;


        texture = www.texture;
        www.Dispose();
        RawImage image = GetComponent<RawImage>();
        if (image != null)
        {
            image.texture = texture;
        }

        // invoke event at end of texture fetch
        if (LoadComplete != null)
        {
            LoadComplete(this);
        }

        if (DoOnFetchComplete != null)
        {
            DoOnFetchComplete();
        }

    }

    void HandleJson()
    {
        if (json == null)
        {            
            return;
        }

        // rng.Next has an exclusive upper bound, so 20 results give an index from 0 to 19.
        SimpleJSON.JSONNode results = SimpleJSON.JSON.Parse(json);
        if (results != null && results.Count > 0)
        {

            System.Random rng = new System.Random();
            node = results[rng.Next(0, results.Count)];

            thumbURL = node["preview_thumbnail"];
            videoId = node["id"];
            _title = node["title"];

            var user = node["user"];
            // When the entry has no user, empty strings are stored rather than null.
            if (user != null)
            {
                _username = user["username"];
                _userId = user["id"];
            }
            else
            {
                _username = String.Empty;
                _userId = String.Empty;
            }


            _videoUrl = apiUrl + "/videos/" + videoId;

            // Set last, so the main thread reads every field written above.
            parseState = 1;
        }
    }

    /// <summary>
    /// Does nothing until a parse has set videoId.
    /// </summary>
    public void ButtonSelected()
    {
        if (videoId == null)
        {
            return;
        }

        String url = apiUrl + "/videos/" + videoId;
        Everyplay.PlayVideoWithURL(url);
    }


}
