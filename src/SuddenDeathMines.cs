using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Drops spinning mines from above the screen every half second; in multiplayer each is spawned on
/// the network.
/// </summary>
public class SuddenDeathMines : MonoBehaviour, ISuddenDeath
{
	public enum ShowerType
	{
		Asteroids,
		Cows
	}

	private ShowerType showerType;

	GameObject minePrefab;

	List<GameObject> mines;
	bool active = false;

	float screenTop; //cache the screen side values
	float screenLeft;
	float screenRight;

	float spawnIntervalAsteroids = 0.5f; //the asteroids will spawn at intervals between each other of more or less the spawnInterval
	float spawnIntervalCows = 0.1f;


	int maxMinesOnScreen = 30;

	int cowsSpawned = 0;

	float spawnTimer = 0;

	bool isMultiplayer;

	// Use this for initialization
	void Awake () 
	{
		screenTop = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 1.0f, Camera.main.nearClipPlane)).y;
		screenLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 0.0f, Camera.main.nearClipPlane)).x;
		screenRight = Camera.main.ViewportToWorldPoint (new Vector3 (1.0f, 0.0f, Camera.main.nearClipPlane)).x;

		minePrefab = (GameObject)Resources.Load ("Level Items/Mine");
		
		mines = new List<GameObject>(maxMinesOnScreen / 2);
		Debug.Log("capacity: " + mines.Capacity);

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

			GameObject newMine = Instantiate(minePrefab, new Vector3 (x, screenTop + 100, 0.0f), Quaternion.identity);
			newMine.transform.parent = gameObject.transform;

			mines.Add(newMine);

			float forceToAdd = Random.Range(500.0f, 1000.0f);

			// A torque anywhere between -50000 and 50000 spins each mine in a random direction.
			float torqueToAdd = Random.Range(-50000.0f, 50000.0f);

			newMine.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, -forceToAdd));
			newMine.GetComponent<Rigidbody2D>().AddTorque(torqueToAdd);

			spawnTimer = spawnIntervalAsteroids;
			
			GameManager.Instance.EveryplayManager.metadata.asteroidsFallen++;
			
			// Mines are registered under the same hash pattern as footballs, built from "Asteroid"
			// plus the shower type.
			if(isMultiplayer)
			{
				newMine.AddComponent<SyncTransform>();
				newMine.AddComponent<NetworkIdentity>();
				ClientScene.RegisterPrefab(newMine, NetworkHash128.Parse("Asteroid" + showerType));
				NetworkServer.Spawn(newMine);
			}
			
			// At 30 mines the five oldest are destroyed, so no more than 30 exist at once.
			if (mines.Count == maxMinesOnScreen)
			{
				for(int i = 0; i < 5; i++)
				{
					if(isMultiplayer)
					{
						NetworkServer.Destroy(mines[0]);
					}
					else
					{
						Destroy(mines[0]);
					}
					mines.RemoveAt(0);
				}
			}
		}
	}

	public void Invoke()
	{
		// Random.Range with ints excludes 100, so 1 in 100 invocations picks the Cows type and
		// flags cowMeteors.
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

	/// <summary>
	/// Destroys every tracked mine through the network in multiplayer so clients stay in step.
	/// </summary>
	public void Reset()
	{
		foreach(GameObject go in mines)
		{
			if(isMultiplayer)
			{
				NetworkServer.Destroy(go);
			}
			else
			{
				Destroy(go);
			}
		}

		mines.Clear();

		active = false;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
	{
		return positions;
	}
	
	public Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Mine;
	}
}
