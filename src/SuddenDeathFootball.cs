/*
 * Rains footballs from above the screen as a sudden-death hazard. Invoke chooses a shower type and
 * arms the spawn timer. Update then spawns one ball every half second at a random x, pushes it
 * down with a random force, counts it in the Everyplay metadata and, in multiplayer, spawns it
 * over the network. The list keeps spawn order, so the oldest five are removed once 30 are alive,
 * and Reset clears them all.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class SuddenDeathFootball : MonoBehaviour, ISuddenDeath
{
	public enum ShowerType
	{
		Asteroids,
		Cows
	}

	private ShowerType showerType;

	GameObject footballAsteroidPrefab;

	List<GameObject> footballs;
	bool active = false;

	float screenTop; //cache the screen side values
	float screenLeft;
	float screenRight;

	float spawnIntervalAsteroids = 0.5f; //the asteroids will spawn at intervals between each other of more or less the spawnInterval
	float spawnIntervalCows = 0.1f;

	int maxAsteroidsOnScreen = 30;

	int cowsSpawned = 0;
	
	float spawnTimer = 0;

	bool isMultiplayer;

	// Use this for initialization
	void Awake () 
	{
		screenTop = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 1.0f, Camera.main.nearClipPlane)).y;
		screenLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 0.0f, Camera.main.nearClipPlane)).x;
		screenRight = Camera.main.ViewportToWorldPoint (new Vector3 (1.0f, 0.0f, Camera.main.nearClipPlane)).x;

		footballAsteroidPrefab = (GameObject)Resources.Load ("Sudden Death Prefabs/FootballAsteroid");
		
		// Starts at capacity 15, and the list may grow to 30.
		footballs = new List<GameObject>(maxAsteroidsOnScreen / 2);
		Debug.Log("capacity: " + footballs.Capacity);

		isMultiplayer = GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer;
	}

	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!active)
			return;

		spawnTimer -= Time.deltaTime; //decrement the spawn timer by the time between frames

		if (spawnTimer <= 0) //if the spawn time is less than or equal to 0 then whe can spawn a meteor
		{
			//pick a random horizontal location on top of the screen

			float x = Random.Range(screenLeft, screenRight);

			GameObject newAsteroid = Instantiate(footballAsteroidPrefab, new Vector3 (x, screenTop + 100, 0.0f), Quaternion.identity);
			newAsteroid.transform.parent = gameObject.transform;

			footballs.Add(newAsteroid);

			// The downward force is drawn between 500 and 1000, so the balls fall at different
			// speeds.
			float forceToAdd = Random.Range(500.0f, 1000.0f);

			newAsteroid.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, -forceToAdd));

			// After each spawn the timer uses the asteroid interval whichever shower type Invoke
			// chose; the type only affects the first delay and the network registration string.
			spawnTimer = spawnIntervalAsteroids;
			
			GameManager.Instance.EveryplayManager.metadata.asteroidsFallen++;
			
			// Each instance gets sync and identity components and is registered under a hash
			// string built from the shower type name before the server spawns it to clients.
			if(isMultiplayer)
			{
				newAsteroid.AddComponent<SyncTransform>();
				newAsteroid.AddComponent<NetworkIdentity>();
				ClientScene.RegisterPrefab(newAsteroid, NetworkHash128.Parse("Asteroid" + showerType));
				NetworkServer.Spawn(newAsteroid);
			}
			
			// Checked after each add, so the count drops from 30 to 25.
			if (footballs.Count == maxAsteroidsOnScreen)
			{
				for(int i = 0; i < 5; i++)
				{
					if(isMultiplayer)
					{
						NetworkServer.Destroy(footballs[0]);
					}
					else
					{
						Destroy(footballs[0]);
					}
					footballs.RemoveAt(0);
				}
			}
		}
	}

	public void Invoke()
	{
		// Random.Range with ints excludes the upper bound, so this picks one value from 0 to 99: a
		// 1-in-100 chance of the Cows type, which sets a 0.1 s first delay and flags cowMeteors in
		// the metadata.
		if(Random.Range(0,100) == 1)
		{
			showerType = ShowerType.Cows;
			spawnTimer = spawnIntervalCows;
			cowsSpawned = 0;
			
			GameManager.Instance.EveryplayManager.metadata.cowMeteors = true;
		}
		else
		{
			showerType = ShowerType.Asteroids;
			spawnTimer = spawnIntervalAsteroids;
		}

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
		foreach(GameObject go in footballs)
		{
			// Networked instances are removed through the server so clients drop them too.
			if(isMultiplayer)
			{
				NetworkServer.Destroy(go);
			}
			else
			{
				Destroy(go);
			}
		}

		footballs.Clear();

		active = false;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
	{
		return positions;
	}
	
	public Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Football;
	}
}
