/*
 * Central sound manager. On awake it loads every clip under Resources/Audio into a dictionary
 * keyed by name, loads the mixer, routes the two AudioSources to the Ambient and FX groups, and
 * builds a pool of extra FX sources. Music loops on the ambient source and is switched by clip
 * name. Plain one-shots share the fx source, while one-shots with their own volume, pitch and pan
 * each borrow a pooled source. Muting drives exposed mixer parameters to -80 dB, SetEffectFloat
 * will not raise a muted group, and Start applies the saved mute choices after the awake setup has
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;
using UnityEngine.Audio;

public class AudioManager : SingletonBase<AudioManager> {
	public Dictionary<string, AudioClip> audioEntries;

	public string basicMusicFile = string.Empty;
	public string menuMusicFile = string.Empty;

	public AudioSource ambient;
	public AudioSource fx;
	public AudioMixer audioMixer;

	private string _currentMusicFile = string.Empty;

	private float sfxVolume;
	private float carEngineVolume = -3f;

	private bool musicMuted;
	private bool fxMuted;

	private Transform _transform;
	private DynamicGameObjectPool _audioSourcePool;

	// Use this for initialization
	protected override void OnAwake() {
		base.OnAwake();
		_transform = transform;
		CreateAudioEntries();
		InitAudioSources();
		InitAudioSourcePool();
	}

	void Start() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so on a first run with no saved prefs
		// both music and effects start muted.
		if (PlayerPrefs.GetInt("MusicEnabled") == 1) {
			UnMuteMusic();
		} else {
			MuteMusic();
		}

		if (PlayerPrefs.GetInt("SoundFXEnabled") == 1) {
			UnMuteFX();
		} else {
			MuteFX();
		}

		float volume;
		audioMixer.GetFloat("ambientVol", out volume);
		Debug.Log("Music file: " + _currentMusicFile + " Music vol: " + volume);
	}

	public void ChangeMusic(string songName) {
		// This also avoids restarting the song that is already playing. At startup
		// _currentMusicFile is empty, so an empty menuMusicFile matches it and no music starts.
		if (songName.Equals(_currentMusicFile)) {
			return;
		}

		AudioClip clip = GetAudioClip(songName);
		if (clip != null) {
			if (ambient.isPlaying) {
				ambient.Stop();
			}
			ambient.clip = audioEntries[songName];
			ambient.Play();

			_currentMusicFile = songName;
		}
	}

	public void FXPlayOneShot(string audioID, bool playInMenu = false) {
		// In demo mode, which menu screens switch on, only calls with playInMenu true make sound.
		if (!playInMenu && GameManager.Instance.matchSettings.demoMode) {
			return;
		}

		if (audioEntries.ContainsKey(audioID)) {
			fx.PlayOneShot(audioEntries[audioID]);
		} else {
			Debug.LogError("ERROR!!! soundfile with a name: " + audioID + " doesn't exist in audioentries!");
		}
	}

	public void FXPlayOneShot(string audioID, float volume, float pitch, float pan, bool playInMenu = false) {
		if (!playInMenu && GameManager.Instance.matchSettings.demoMode) {
			return;
		}

		if (audioEntries.ContainsKey(audioID)) {
			// Each pooled source plays one clip and is deactivated after the clip's length at
			// its pitch, returning it to the pool.
			GameObject newAudioSource = _audioSourcePool.AcquireObject();
			AudioSource audioSource = newAudioSource.GetComponent<AudioSource>();
			AudioClip audioClip = audioEntries[audioID];
			audioSource.clip = audioClip;
			audioSource.volume = volume;
			audioSource.pitch = pitch;
			audioSource.panStereo = pan;
			audioSource.Play();
			// The wait is the clip length divided by pitch, because pitch changes playback speed:
			// a 2 s clip at pitch 0.5 holds its source for 4 s.
			StartCoroutine(ReturnAudioSourceToPool(newAudioSource, audioClip.length / pitch));
		} else {
			Debug.LogError("ERROR!!! soundfile with a name: " + audioID + " doesn't exist in audioentries!");
		}
	}

	public void PlayRandomFXOneShot(string[] fxSoundFileNames) { // random pick the fx sound and play it once
		// Picks a float in [0, Length-1] and rounds it to an index; with three names, Range(0, 2)
		// rounds to 0, 1 or 2.
		int soundFileIndex = Mathf.RoundToInt(Random.Range(0f, fxSoundFileNames.Length - 1f));
		FXPlayOneShot(fxSoundFileNames[soundFileIndex]);
	}

	public void PlayRandomFXOneShot(string[] fxSoundFileNames, float volume, float pitch, float pan) { // random pick the fx sound and play it once
		int soundFileIndex = Mathf.RoundToInt(Random.Range(0f, fxSoundFileNames.Length - 1f));
		FXPlayOneShot(fxSoundFileNames[soundFileIndex], volume, pitch, pan);
	}

	public void PlayRandomFXOneShot(string[] fxSoundFileNames, bool playInMenu) { // random pick the fx sound and play it once
		int soundFileIndex = Mathf.RoundToInt(Random.Range(0f, fxSoundFileNames.Length - 1f));
		FXPlayOneShot(fxSoundFileNames[soundFileIndex], playInMenu);
	}

	public void PlayRandomFXOneShot(string[] fxSoundFileNames, float volume, float pitch, float pan, bool playInMenu) { // random pick the fx sound and play it once
		int soundFileIndex = Mathf.RoundToInt(Random.Range(0f, fxSoundFileNames.Length - 1f));
		FXPlayOneShot(fxSoundFileNames[soundFileIndex], volume, pitch, pan, playInMenu);
	}

	public AudioClip GetAudioClip(string audioClipName) {
		if (audioEntries.ContainsKey(audioClipName)) {
			return audioEntries[audioClipName];
		} else {
			Debug.LogError("ERROR!!! Requested audio clip doesn't exist in audio resources!");
			return null;
		}
	}

	public void MuteFX() {
		// -80 dB is the floor of a Unity mixer fader, so the group is silent; the car engine group
		// is muted along with the effects.
		audioMixer.SetFloat("fxVol", -80);
		audioMixer.SetFloat("carEngineVol", -80);
		fxMuted = true;
		Debug.Log("Mute FX");
	}

	public void UnMuteFX() {
		// sfxVolume is never assigned in this class, so unmuting sets fxVol to 0 dB and
		// carEngineVol to -3 dB.
		audioMixer.SetFloat("fxVol", sfxVolume);
		audioMixer.SetFloat("carEngineVol", carEngineVolume);
		fxMuted = false;
		Debug.Log("Unmute FX");
	}

	public void MuteMusic() {
		audioMixer.SetFloat("ambientVol", -80);
		musicMuted = true;
		Debug.Log("Mute Music");
	}

	public void UnMuteMusic() {
		audioMixer.SetFloat("ambientVol", 0);
		musicMuted = false;
		Debug.Log("Unmute Music");
	}

	public void SetEffectFloat(string floatParam, float value) {
		// Drops volume changes aimed at a muted group so they cannot undo the -80 dB mute; every
		// other parameter goes straight to the mixer.
		if (musicMuted && floatParam.Equals("ambientVol")) {
			return;
		}

		if (fxMuted && floatParam.Equals("fxVol")) {
			return;
		}

		audioMixer.SetFloat(floatParam, value);
	}

	private void InitAudioSourcePool() {
		// Template object for the pool. It survives scene loads and is routed to the first FX
		// group, so pooled sounds follow the fx volume and mute.
		GameObject audioSourceObj = new GameObject("Pooled Audiosource");
		DontDestroyOnLoad(audioSourceObj);
		AudioSource source = audioSourceObj.AddComponent<AudioSource>();
		source.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
		_audioSourcePool = new DynamicGameObjectPool(audioSourceObj, 10, 10, _transform);
	}

	IEnumerator ReturnAudioSourceToPool(GameObject audioSourceObj, float delay) {
		// WaitForSeconds counts scaled time, so a changed Time.timeScale lengthens or shortens how
		// long the source stays out of the pool.
		yield return new WaitForSeconds(delay);
		audioSourceObj.SetActive(false);
	}

	private void CreateAudioEntries() {
		audioEntries = new Dictionary<string, AudioClip>();
		AudioClip[] files = Resources.LoadAll<AudioClip>("Audio");
		for (int i = 0; i < files.Length; i++) {
			// Clips with the same name in different subfolders collide; the first one loaded is
			// kept and later ones are only logged.
			if (!audioEntries.ContainsKey(files[i].name)) {
				audioEntries.Add(files[i].name, files[i]);
			} else {
				Debug.LogError("ERROR!!! Audio entries already has an entry with a key " + files[i].name);
			}
		}

		audioMixer = Resources.Load("AudioMixer1") as AudioMixer;
	}

	private void InitAudioSources() {
		// Falls back to the first two AudioSource components on this object, so the object needs
		// at least two: the first for music and the second for effects.
		if (ambient == null || fx == null) { // if not already initialized
			AudioSource[] audioSources = GetComponents<AudioSource>();
			ambient = audioSources[0];
			fx = audioSources[1];
		}
		ambient.loop = true;
		ambient.playOnAwake = false;
		ambient.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Ambient")[0];

		fx.loop = false;
		fx.playOnAwake = false;
		fx.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];

		ChangeMusic(menuMusicFile);
	}
}
