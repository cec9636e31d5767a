// The start: does the engine's part and no more. It creates what the first scene holds (the game
// manager and the managers beside it), steps frames and prints what the game did.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Console.WriteLine("Data folder: " + Application.persistentDataPath);
		CreateFirstScene();
		EngineHost.Step(60);

		foreach (string line in Debug.Logs.Where(l => l.Contains("Save") || l.Contains("save") || l.Contains("player") || l.Contains("Mute") || l.Contains("Music")))
			Console.WriteLine("game: " + line);
		GameManager gm = GameManager.Instance;
		AudioManager audioManager = AudioManager.Instance;
		Serializer.PlayerDataObject data = gm.PlayerData;
		Console.WriteLine("Player " + data.playerIdString + " (save version " + data.saveVersion + ")");
		Console.WriteLine("Coins: " + data.coins + ", keys: " + data.keys);
		Console.WriteLine("Open cars: " + string.Join(", ", data.openCarIds.OrderBy(i => i)));
		Console.WriteLine("Open helmets: " + string.Join(", ", data.openHelmetIds.OrderBy(i => i)));
		Console.WriteLine("Open arenas: " + string.Join(", ", data.openLevelIds.OrderBy(i => i)));
		foreach (string key in new[] { "MusicEnabled", "SoundFXEnabled", "RandomObjectsEnabled", "EveryplayEnabled" })
			Console.WriteLine("Setting " + key + " = " + PlayerPrefs.GetInt(key));
		Console.WriteLine("Music playing: " + audioManager.ambient.isPlaying + " (" + audioManager.ambient.clip.name + ")");
		gm.SaveGame();
		Console.WriteLine("Save written to " + System.IO.Path.Combine(Application.persistentDataPath, "playerdata.dat"));

		PlayClassicMatch(gm);
	}

	// What the first scene holds: the game manager with its network connector and the managers
	// beside it, the ad helper (tagged "Supersonic") and the network manager with its player prefab.
	public static void CreateFirstScene()
	{
		GameObject gameManager = new GameObject("GameManager");
		gameManager.AddComponent<GameManager>();
		gameManager.AddComponent<NetworkConnector>();
		new GameObject("AnalyticsController").AddComponent<AnalyticsController>();
		new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
		new GameObject("AssetManager").AddComponent<AssetManager>();
		var audio = new GameObject("AudioManager");
		audio.SetActive(false);
		audio.AddComponent<AudioSource>();
		audio.AddComponent<AudioSource>();
		var audioManager = audio.AddComponent<AudioManager>();
		audioManager.menuMusicFile = "menu_music";
		audioManager.basicMusicFile = "game_music";
		audio.SetActive(true);
		var ads = new GameObject("Supersonic");
		ads.tag = "Supersonic";
		ads.AddComponent<SuperSonicHelper>();
		var network = new GameObject("NetworkManager");
		network.SetActive(false);
		network.AddComponent<MyNetworkManager>().playerPrefab = Resources.Load<GameObject>("Multiplayer/Player");
		network.SetActive(true);
	}

	// What the Game scene holds besides the game's code: its main camera, its view from -100 to
	// 100, and the object carrying the game's loader.
	public static void CreateGameScene()
	{
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 100f;
		new GameObject("Loader").AddComponent<Loader>();
	}

	// The Game scene with a Classic match of the computer against the computer. The host creates
	// what the scene holds, presses Submit to leave the tutorial and steps frames;
	// the game does the rest.
	static void PlayClassicMatch(GameManager gm)
	{
		Console.WriteLine();
		gm.matchSettings = new MatchSettings { gameMode = Utils.GameMode.Classic, level = 1, p1Car = 1, p2Car = 2, p1Helmet = 1, p2Helmet = 2, p1AIOn = true, p2AIOn = true };
		Console.WriteLine("Classic match: computer against computer, arena 1, car 1 (blue) against car 2 (red)");
		bool ended = false;
		BaseScene.GameStateChanged += e =>
		{
			Console.WriteLine(string.Format("{0,6:0.00} s  {1}", Time.time, e));
			ended |= e == GameStateEvent.GameEnded;
		};
		BaseScene.PlayerScored += (player, score, won) =>
			Console.WriteLine(string.Format("{0,6:0.00} s  {1}", Time.time, player == 0 ? "tie" : "player " + player + " scores: " + score + (won ? ", wins the match" : "")));
		BaseScene.CarAdded += car => Console.WriteLine(string.Format("{0,6:0.00} s  car added: player {1}, {2}, at {3}", Time.time, car.GetPlayer(), car.nameKey, car.transform.position));

		UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
		CreateGameScene();
		EngineHost.Step();
		Console.WriteLine("Tutorial showing: " + GameObject.Find("Tutorial").activeSelf);
		Input.buttonsDown.Add("Submit");
		EngineHost.Step();
		Input.buttonsDown.Clear();

		bool done = EngineHost.StepUntil(() => ended, 60 * 120);
		ClassicModeUI classic = UnityEngine.Object.FindObjectOfType<ClassicModeUI>();
		Console.WriteLine(done ? "Result: " + classic.winText.GetComponent<UnityEngine.UI.Text>().text : "No result within 120 s");
		Console.WriteLine("Game-over menu showing: " + GameObject.Find("GameOverMenu").activeSelf);
	}
}
