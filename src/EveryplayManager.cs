/*
 * Wraps the Everyplay screen-recording plugin for the game. Initialize tunes the recorder for the
 * device, subscribes to its events and decides from the device and from PlayerPrefs whether
 * recording is allowed. Gameplay code calls StartRecording, PauseRecording and StopRecording,
 * which act only while IsEnabled holds, and writes match facts into the shared metadata object as
 * the round runs. PlayLastRecording turns that metadata into a string dictionary for Everyplay and
 * opens the replay. Initialize must run before any metadata call, because those calls read cars
 * and levels through the GameManager it caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class EveryplayManager
{
	/// <summary>
	/// Set only in Initialize, and the metadata methods dereference it, so they depend on
	/// Initialize having run first.
	/// </summary>
	private GameManager _gman;
	private bool _IsSupported = true;

	public EveryplayManager()
	{
	}

	/// <summary>
	/// Set by the ReadyForRecording event and combined with the device's recording support;
	/// IsEnabled and IsSupported both read false while it is false.
	/// </summary>
	private bool _isReadyForRecording;
	private bool _isCurrentlyRecording;
	private bool _delegatesActive;

	private int _videoIdForUploadedVideo;

	/// <summary>
	/// Shared, mutable record of the current match: other components such as the sudden-death
	/// showers write into it directly, and ResetMetaData replaces it wholesale.
	/// </summary>
	public EveryplayMetadata metadata = new EveryplayMetadata();

	public bool GotVideo
	{
		get
		{
			return _gotVideo;
		}
		set
		{
			_gotVideo = value;
		}
	}

	private bool _isEnabled;
	private bool _gotVideo;
	/// <summary>
	/// Reads true only when both the stored flag and readiness hold, so setting it true does not
	/// make it read true; for example, after IsEnabled = true with the recorder not ready, the
	/// getter still returns false.
	/// </summary>
	public bool IsEnabled
	{
		get
		{
			return (_isEnabled && _isReadyForRecording);
		}
		set
		{
			_isEnabled = value;
		}
	}

	public bool IsSupported
	{
		get
		{
			return _IsSupported && _isReadyForRecording;
		}
		set
		{
			_IsSupported = value;
		}
	}

	public bool TutorialOn { get; set; }

	public void Initialize()
	{
		_gman = GameManager.Instance;

		// Devices classed below 2014 get low-memory mode and a 30 FPS recording target, while
		// newer ones record at 60.
		int androidYearClass = AndroidYearClass.GetAndroidYearClass();
		if (androidYearClass < 2014)
		{
			Everyplay.SetLowMemoryDevice(true);
			Everyplay.SetTargetFPS(30);
		}
		else
		{
			Everyplay.SetTargetFPS(60);
		}

		// Handlers are attached before the readiness query so a later ReadyForRecording event
		// still updates the state, and the direct call seeds it with the current answer.
		SetupDelegates(true);
		ReadyForRecording(Everyplay.IsReadyForRecording());
		IsEnabled = true;
		Debug.Log("Everyplay IsEnabled = true");
		Everyplay.SetMaxRecordingMinutesLength(5);
		if (Everyplay.IsSingleCoreDevice())
		{
			Everyplay.SetDisableSingleCoreDevices(true);
			// Writing -1 persists the opt-out, so the prefs check in the else branch reads it on
			// later runs too.
			PlayerPrefs.SetInt("EveryplayEnabled", -1);
			IsEnabled = false;
			IsSupported = false;
			Debug.Log("Everyplay IsEnabled = false as singleCoreDevice");
		}
		else
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so only an explicit -1 disables
			// recording and any other stored value leaves it on.
			if (PlayerPrefs.GetInt("EveryplayEnabled") == -1)
			{
				IsEnabled = false;
				Debug.Log("Everyplay IsEnabled = false as prefs off");
			}
		}
	}

	private void SetupDelegates(bool activate)
	{
		// Makes repeated calls with the same flag no-ops, so the handlers are never subscribed
		// twice or removed when they are not attached.
		if (activate == _delegatesActive)
			return;

		if (activate)
		{
			Everyplay.ReadyForRecording += ReadyForRecording;
			Everyplay.RecordingStarted += RecordingStarted;
			Everyplay.RecordingStopped += RecordingStopped;
			Everyplay.UploadDidComplete += UploadDidComplete;

			_delegatesActive = true;
		}
		else
		{
			Everyplay.ReadyForRecording -= ReadyForRecording;
			Everyplay.RecordingStarted -= RecordingStarted;
			Everyplay.RecordingStopped -= RecordingStopped;
			Everyplay.UploadDidComplete -= UploadDidComplete;

			_delegatesActive = false;
		}
	}

	private void ReadyForRecording(bool ready)
	{
		_isReadyForRecording = ready;
		// Readiness counts only when the device also supports recording; ready=false clears it
		// without asking the plugin.
		if (ready)
			_isReadyForRecording = _isReadyForRecording && Everyplay.IsRecordingSupported();

		Debug.Log("Everyplay: ReadyForRecording " + ready + ", " + _isReadyForRecording);
	}

	private void RecordingStarted()
	{
		_isCurrentlyRecording = true;
		Debug.Log("Everyplay: RecordingStarted");
		// Also set by StartRecording, so GotVideo stays true after the recording stops and lets
		// PlayLastRecording replay it.
		GotVideo = true;
	}

	private void RecordingStopped()
	{
		Debug.Log("Everyplay: RecordingStopped");
		if (_isCurrentlyRecording)
			_isCurrentlyRecording = false;
	}

	private void UploadDidComplete(int id)
	{
		_videoIdForUploadedVideo = id;
		GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.ShareClips, 1);
		
		// Reports the share to AppsFlyer as a rich event with fixed currency, revenue, quantity
		// and content-type values on every completed upload.
		Dictionary<string, string> appsFlyerEventValues = new Dictionary<string, string>();
		appsFlyerEventValues.Add ("af_currency", "USD");
		appsFlyerEventValues.Add ("af_revenue", "0.01");
		appsFlyerEventValues.Add ("af_quantity", "1");
		appsFlyerEventValues.Add ("af_content_type", "video_share");
		AppsFlyer.trackRichEvent ("af_everyplay_video_shared", appsFlyerEventValues );
	}

	public void ResetMetaData()
	{
		metadata = new EveryplayMetadata();
	}

	/// <summary>
	/// Builds the key/value map that Everyplay attaches to the video and skips fields still at
	/// their sentinel: ids and mine counts must be above 0, scores, stars and pool at least 0, and
	/// strings non-null. Each key is added at most once, since Dictionary.Add throws on a
	/// duplicate.
	/// </summary>
	void SetMetaData()
	{
		Dictionary<string, object> md = new Dictionary<string, object>();
		
		GameManager gman = GameManager.Instance;

		Serializer.Mission mission = gman.currentMission;
		

		// Football scores are copied from the GameManager on every call, so these two fields
		// always hold its current values rather than anything other code wrote.
		metadata.footballScore1 = gman.footballScore1;
		metadata.footballScore2 = gman.footballScore2;

		// When a mission is active its id, name, completion, pool and headlights are copied;
		// otherwise only the name and id are cleared, and missionPool and headlightsOn keep
		// whatever they held before.
		if (mission != null && mission.active)
		{
			metadata.missionId = mission.id;
			metadata.missionNameKey = mission.missionName;
			metadata.missionCompleted = mission.completed;
			if (mission.roundSettingsOverride != null)
				metadata.headlightsOn = mission.roundSettingsOverride.headLightsOn;
			else
				metadata.headlightsOn = false;

			metadata.missionPool = (int)mission.poolId;
		}
		else
		{
			metadata.missionNameKey = null;
			metadata.missionId = 0;
		}

		// Without a current daily challenge the previous key stays untouched until ResetMetaData.
		if (gman.CurrentDailyChallenge != null)
		{
			metadata.dailyChallengeNameKey = gman.CurrentDailyChallenge.descriptionKey;
		}
		
		if (metadata.car1Id > 0)
		{
			string p1Carname = LocalizationManager.Instance.GetString(_gman.GetCar(metadata.car1Id).localizationKey);
			md.Add("car", p1Carname);
			md.Add("car1Id", metadata.car1Id.ToString());
		}
		
		if (metadata.car2Id > 0)
		{
			string p2Carname = LocalizationManager.Instance.GetString(_gman.GetCar(metadata.car2Id).localizationKey);
			md.Add("opponent", p2Carname);
			md.Add("car2Id", metadata.car2Id.ToString());
		}

		if (metadata.helmet1Id > 0)
		{
			md.Add("helmet1Id", metadata.helmet1Id.ToString());
		}

		if (metadata.helmet2Id > 0)
		{
			md.Add("helmet2Id", metadata.helmet2Id.ToString());
		}
		
		if (metadata.levelId > 0)
		{
			string arenaname = LocalizationManager.Instance.GetString(_gman.GetLevel(metadata.levelId).nameKey);
			md.Add("arena", arenaname);
			md.Add("levelId", metadata.levelId.ToString());
		}

		// Always sent; with no active mission it reads "0", and the completion entry is added only
		// for ids above 0.
		md.Add("missionId", metadata.missionId.ToString());
		if (metadata.missionId > 0)
		{
			if (metadata.missionCompleted)
				md.Add("missionCompleted", "true");
			else
				md.Add("missionCompleted", "false");
		}
		if (metadata.missionNameKey != null)
			md.Add("mission", LocalizationManager.Instance.GetString(metadata.missionNameKey));
		if (metadata.dailyChallengeNameKey != null)
		{
			md.Add("daily_challenge", LocalizationManager.Instance.GetString(metadata.dailyChallengeNameKey));
			md.Add("dailyChallengeKey", metadata.dailyChallengeNameKey);
		}

		if (metadata.blueStars >= 0)
			md.Add("blueStars", metadata.blueStars.ToString());

		if (metadata.redStars >= 0)
			md.Add("redStars", metadata.redStars.ToString());

		if (metadata.kothScore >= 0)
			md.Add("kothScore", metadata.kothScore.ToString());

		if (metadata.minesOnField > 0)
		{
			md.Add("minesOnField", metadata.minesOnField.ToString());
			md.Add("minesExploded", metadata.minesExploded.ToString());
		}

		if (metadata.cowMeteors)
			md.Add("cowMeteors", "true");

		if (metadata.footballScore1 >= 0)
			md.Add("footballScore1", metadata.footballScore1.ToString());

		if (metadata.footballScore2 >= 0)
			md.Add("footballScore2", metadata.footballScore2.ToString());

		md.Add("humanPlayers", metadata.humanPlayers.ToString());
		// Only Classic, Koth and Football get a gameMode entry, so any other mode leaves the key
		// out.
		if (metadata.gameMode == Utils.GameMode.Classic)
		{
			md.Add("gameMode", "Classic");
		}
		else if(metadata.gameMode == Utils.GameMode.Koth)
		{
			md.Add("gameMode", "Koth");
		}
		else if(metadata.gameMode == Utils.GameMode.Football)
		{
			md.Add("gameMode", "Football");
		}

		if (metadata.headlightsOn)
			md.Add("headlightsOn", "true");

		if (metadata.outsideScreen)
			md.Add("outsideScreen", "true");

		if (metadata.missionPool >= 0)
			md.Add("missionPool", metadata.missionPool.ToString());

		md.Add("winner", metadata.winner.ToString());

		if (metadata.deathBy != null)
			md.Add("deathBy", metadata.deathBy);

		md.Add("suddenDeathActivations", metadata.suddenDeathActivations.ToString());

		if (metadata.helmetInsideCar)
			md.Add("helmetInsideCar", "true");

		if (metadata.gotToParadiseIsland)
			md.Add("gotToParadiseIsland", "true");

		md.Add("asteroidsFallen", metadata.asteroidsFallen.ToString());

		md.Add("wheelsLost", metadata.wheelsLost.ToString());

        if (metadata.gameTime > 0)
            md.Add("gameTime", metadata.gameTime.ToString());

		md.Add("contentType", "normal");

		Everyplay.SetMetadata(md);
	}

	/// <summary>
	/// Lighter variant that replaces Everyplay's metadata with just the car, the arena and, in
	/// Classic mode only, the opponent's car name; it does nothing while IsEnabled is false.
	/// </summary>
	public void SetMetaData(int p1Car, int p2Car, int level)
	{
		if(IsEnabled)
		{
			string p1Carname = LocalizationManager.Instance.GetString(_gman.GetCar(p1Car).localizationKey);
			string arenaname = LocalizationManager.Instance.GetString(_gman.GetLevel(level).nameKey);
			
			Dictionary<string, object> md = new Dictionary<string, object>();
			
			md.Add("car", p1Carname);
			md.Add("arena", arenaname);

			if(_gman.matchSettings.gameMode == Utils.GameMode.Classic)
			{
				string p2Carname = LocalizationManager.Instance.GetString(_gman.GetCar(p2Car).localizationKey);
				md.Add("opponent", p2Carname);
			}
			
			Everyplay.SetMetadata(md);
		}
	}

	public void PlayLastRecording()
	{
		Debug.Log("Everyplay play last recording, _gotVideo = " + _gotVideo + " _isEnabled = " + _isEnabled + " _isReadyForRecording = " + _isReadyForRecording);
		// Metadata is built before stopping so the replay carries the match data, and an active
		// recording is stopped first so PlayLastRecording gets a finished clip.
		if (_gotVideo &&  IsEnabled)
		{
			SetMetaData();
			if (Everyplay.IsRecording())
				Everyplay.StopRecording();
			Everyplay.PlayLastRecording();
		}
	}

	public void StartRecording()
	{
		// Tutorial mode returns early without touching GotVideo.
		if (TutorialOn)
		{
			Debug.Log("Everyplay Will NOT Start Recording");
			return;
		}
		Debug.Log("Everyplay Start Recording :: _isEnabled = " + _isEnabled + " _isReadyForRecording = " + _isReadyForRecording);
		if (IsEnabled)
		{
			if (!Everyplay.IsRecording())
			{
				// In the disabled branch below, GotVideo is cleared so a later PlayLastRecording
				// does nothing.
				GotVideo = true;
				Debug.Log("Everyplay started recording");
				Everyplay.StartRecording();
			}
			else
				Debug.Log("Everyplay already recording");
		}
		else
			GotVideo = false;
	}

	public void StopRecording()
	{
		Debug.Log("Everyplay Stop Recording. GotVideo: " + GotVideo);
		if (IsEnabled)
		{
			if (Everyplay.IsRecording())
			{
				Debug.Log("Everyplay stopped Recording");
				Everyplay.StopRecording();
			}
			else
				Debug.Log("Everyplay already stopped");
		}
	}

	/// <summary>
	/// Hands the timing to GameManager; only the request itself is gated by IsEnabled here.
	/// </summary>
	public void StopRecording(float delay)
	{
		if (IsEnabled)
		{
			GameManager.Instance.StopEveryplayRecordingAfterDelay(delay);
			Debug.Log("Everyplay Stopping recording in" + delay);
		}
	}

	public void PauseRecording(bool pause)
	{
		if (IsEnabled)
		{
			// Pause applies only to an active recording and resume only to a paused one, so calls
			// that don't match the current state are ignored.
			if(pause)
			{
				if(Everyplay.IsRecording())
				{
					Everyplay.PauseRecording();
				}
			}
			else
			{
				if(Everyplay.IsPaused())
				{
					Everyplay.ResumeRecording();
				}
			}
		}
	}
}

/// <summary>
/// Per-match data for the video. A value of -1 marks an int field as not recorded, and SetMetaData
/// then omits it, while the counters start at 0 and are always sent.
/// </summary>
public class EveryplayMetadata
{
	public EveryplayMetadata()
	{
		car1Id = -1;
		car2Id = -1;
		levelId = -1;
		missionNameKey = null;
		missionId = -1;
		dailyChallengeNameKey = null;
		missionCompleted = false;
		blueStars = -1;
		redStars = -1;
		kothScore = -1;
		minesExploded = -1;
		minesOnField = -1;
		cowMeteors = false;
		helmet1Id = -1;
		helmet2Id = -1;
		footballScore1 = -1;
		footballScore2 = -1;
		humanPlayers = 0;
		gameMode = Utils.GameMode.Classic;
		headlightsOn = false;
		missionPool = -1;
		winner = 0;
		deathBy = null;
		outsideScreen = false;
		suddenDeathActivations = 0;
		wheelsLost = 0;
		asteroidsFallen = 0;
		gotToParadiseIsland = false;
		helmetInsideCar = false;
        gameTime = 0;
	}
	public int car1Id;
	public int car2Id;
	public int levelId;
	public string missionNameKey;
	public int missionId;
	public string dailyChallengeNameKey;
	public bool missionCompleted;
	public int blueStars;
	public int redStars;
	public int kothScore;
	public int minesExploded;
	public int minesOnField;
	public bool cowMeteors;
	public int helmet1Id;
	public int helmet2Id;
	public int footballScore1;
	public int footballScore2;
	public int humanPlayers;
	public Utils.GameMode gameMode;
	public bool headlightsOn;
	public int missionPool;
	public int winner;
	public string deathBy;
	public bool outsideScreen;
	public int suddenDeathActivations;
	public int wheelsLost;
	public int asteroidsFallen;
	public bool gotToParadiseIsland;
	public bool helmetInsideCar;
    public int gameTime;
}
