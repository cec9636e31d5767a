using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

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

	// What the first scene holds: the game manager and the managers beside it, as the start makes them.
	protected static GameManager Boot()
	{
		Program.CreateFirstScene();
		EngineHost.Step();
		return GameManager.Instance;
	}
}
