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
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("AnalyticsController").AddComponent<AnalyticsController>();
		var audio = new GameObject("AudioManager");
		audio.SetActive(false);
		audio.AddComponent<AudioSource>();
		audio.AddComponent<AudioSource>();
		var audioManager = audio.AddComponent<AudioManager>();
		audioManager.menuMusicFile = "menu_music";
		audioManager.basicMusicFile = "game_music";
		audio.SetActive(true);
		EngineHost.Step(60);

		foreach (string line in Debug.Logs.Where(l => l.Contains("Save") || l.Contains("save") || l.Contains("player") || l.Contains("Mute") || l.Contains("Music")))
			Console.WriteLine("game: " + line);
		GameManager gm = GameManager.Instance;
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
	}
}
