using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Gives each test its own data folder and a clean engine (objects, singletons, PlayerPrefs, time).
public abstract class TestBase : IDisposable
{
	protected readonly string dataPath;

	protected TestBase()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("PROGRAM_DATA", dataPath);
		Restart();
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	// Ends the process's view of the game, as quitting does, so that the next boot reads the save.
	protected static void Restart()
	{
		EngineHost.Reset();
		// A new process starts with the game's static events empty, the tests' own handlers gone.
		foreach (Type type in new[] { typeof(BaseScene), typeof(InputManager), typeof(LocalizationManager) })
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
	}

	// A UI object under the parent, as a scene's canvas holds it.
	protected static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		return go;
	}
	protected static GameObject Child(Component parent, string name) { return Child(parent.gameObject, name); }

	// The Game scene as the menus load it: its loader builds the match of the match settings.
	protected static BaseScene LoadGameScene()
	{
		SceneManager.LoadScene("Game");
		Program.CreateGameScene();
		EngineHost.Step();
		return GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
	}

	// A match as the menus set it and the Game scene's loader builds it, the cars hovering where they
	// spawn; each listed player's helmet is knocked out in turn. Then back to the Menu scene.
	protected static void PlayMatch(Utils.GameMode mode, bool p1AIOn, params int[] knockedOut)
	{
		GameManager.Instance.matchSettings = new MatchSettings { gameMode = mode, level = 1, p1Car = 1, p2Car = 2, p1Helmet = 1, p2Helmet = 2, p1AIOn = p1AIOn, p2AIOn = true };
		BaseScene scene = LoadGameScene();
		Physics2D.gravity = Vector2.zero;
		Object.FindObjectOfType<GameUI>().transform.Find("Tutorial/Play").GetComponent<Button>().onClick.Invoke();
		EngineHost.Step();
		Collider2D ground = scene.mapScript.transform.Find("Ground").GetComponent<Collider2D>();
		foreach (int player in knockedOut)
		{
			CarBehavior car = Object.FindObjectsOfType<CarBehavior>().Single(c => c.GetPlayer() == player && c.alive);
			Physics2D.ReportContact(car.transform.Find("Helmet").GetComponent<Collider2D>(), ground, Vector2.zero);
			EngineHost.StepSeconds(2.1f);
		}
		scene.Back();
		EngineHost.Step();
	}

	// What the first scene holds: the game manager and the managers beside it, as the start makes them.
	protected static GameManager Boot()
	{
		Program.CreateFirstScene();
		EngineHost.Step();
		return GameManager.Instance;
	}
}
