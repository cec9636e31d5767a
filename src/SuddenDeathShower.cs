using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Drops objects of one kind from above the screen every half second, at most 30 at once; in
/// multiplayer each one is spawned on the network. A subclass names its prefabs, one picked at
/// random for each drop, and its sudden death type.
/// </summary>
public abstract class SuddenDeathShower : MonoBehaviour, ISuddenDeath
{
	GameObject[] prefabs;

	List<GameObject> drops;
	bool active = false;

	float screenTop; //cache the screen side values
	float screenLeft;
	float screenRight;

	float spawnInterval = 0.5f;

	int maxDropsOnScreen = 30;

	float spawnTimer = 0;

	bool isMultiplayer;

	protected abstract string[] PrefabPaths { get; }

	public abstract Utils.SuddenDeathType GetSuddenDeathType();

	void Awake () 
	{
		screenTop = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 1.0f, Camera.main.nearClipPlane)).y;
		screenLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 0.0f, Camera.main.nearClipPlane)).x;
		screenRight = Camera.main.ViewportToWorldPoint (new Vector3 (1.0f, 0.0f, Camera.main.nearClipPlane)).x;

		prefabs = new GameObject[PrefabPaths.Length];
		for (int i = 0; i < prefabs.Length; i++)
		{
			prefabs[i] = (GameObject)Resources.Load (PrefabPaths[i]);
		}

		drops = new List<GameObject>(maxDropsOnScreen / 2);

		isMultiplayer = GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer;
	}

	void Update () 
	{
		if (!active)
			return;

		spawnTimer -= Time.deltaTime;

		if (spawnTimer <= 0)
		{
			float x = Random.Range(screenLeft, screenRight);

			// Spawns 100 units above the top edge; the random downward force of 500 to 1000 varies
			// fall speed.
			GameObject newDrop = Instantiate(prefabs[Random.Range(0, prefabs.Length)], new Vector3 (x, screenTop + 100, 0.0f), Quaternion.identity);
			newDrop.transform.parent = gameObject.transform;

			drops.Add(newDrop);

			newDrop.GetComponentInChildren<Rigidbody2D>().AddForce(new Vector2(0, -Random.Range(500.0f, 1000.0f)));

			spawnTimer = spawnInterval;

			GameManager.Instance.EveryplayManager.metadata.asteroidsFallen++;

			if(isMultiplayer)
			{
				newDrop.AddComponent<SyncTransform>();
				newDrop.AddComponent<NetworkIdentity>();
				ClientScene.RegisterPrefab(newDrop, NetworkHash128.Parse("Asteroid" + GetSuddenDeathType()));
				NetworkServer.Spawn(newDrop);
			}

			// At 30 drops the five oldest are destroyed, keeping the count at or below 30.
			if (drops.Count == maxDropsOnScreen)
			{
				for(int i = 0; i < 5; i++)
				{
					DestroyDrop(drops[0]);
					drops.RemoveAt(0);
				}
			}
		}
	}

	private void DestroyDrop(GameObject drop)
	{
		if(isMultiplayer)
		{
			NetworkServer.Destroy(drop);
		}
		else
		{
			Destroy(drop);
		}
	}

	public void Invoke()
	{
		spawnTimer = spawnInterval;
		active = true;
	}

	public void Retract(bool fastRetract)
	{
		active = false;
	}

	public void Stop()
	{
		active = false;
	}

	public void Reset()
	{
		foreach(GameObject drop in drops)
		{
			DestroyDrop(drop);
		}

		drops.Clear();

		active = false;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
	{
		return positions;
	}
}
