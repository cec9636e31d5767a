/*
 * Drops cows from above the screen as a sudden-death hazard once Invoke makes it active. Update
 * spawns them in bursts of 15, one every half second, then pauses 5 seconds, pushes each cow's
 * body downward, and trims the oldest five once 30 are alive. Each spawn also increments the
 * fallen count in the Everyplay metadata.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class SuddenDeathCows : MonoBehaviour, ISuddenDeath
{
	public enum ShowerType
	{
		Cows
	}

	private ShowerType showerType;

	GameObject cowAsteroidprefab;

	List<GameObject> cows;
	bool active = false;

	float screenTop; //cache the screen side values
	float screenLeft;
	float screenRight;

	float spawnIntervalCows = 0.5f;

	int maxCowsOnScreen = 30;

	int cowsSpawned = 0;
	
	float spawnTimer = 0;

	bool isMultiplayer;

	// Use this for initialization
	void Awake () 
	{
		screenTop = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 1.0f, Camera.main.nearClipPlane)).y;
		screenLeft = Camera.main.ViewportToWorldPoint (new Vector3 (0.0f, 0.0f, Camera.main.nearClipPlane)).x;
		screenRight = Camera.main.ViewportToWorldPoint (new Vector3 (1.0f, 0.0f, Camera.main.nearClipPlane)).x;

		cowAsteroidprefab = (GameObject)Resources.Load ("Sudden Death Prefabs/CowAsteroid");
		
		// The capacity is only a starting size of 15; the list grows up to 30 before trimming.
		cows = new List<GameObject>(maxCowsOnScreen / 2);
		Debug.Log("capacity: " + cows.Capacity);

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
			
			GameObject newCow = Instantiate(cowAsteroidprefab, new Vector3 (x, screenTop + 100, 0.0f), Quaternion.identity);
			newCow.transform.parent = gameObject.transform;
			
			// The force goes to the named child body rather than the root, so the prefab needs a
			// "cow_body_blue" child with a Rigidbody2D.
			newCow.transform.FindChild("cow_body_blue").gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, -2000));

			cows.Add(newCow);
			
			cowsSpawned++;

			spawnTimer = spawnIntervalCows;

			// Example: after the 15th cow the timer becomes 5 instead of 0.5 and the counter
			// restarts, which gives a five-second pause between bursts.
			if (cowsSpawned >= 15)
			{
				spawnTimer = 5;
				cowsSpawned = 0;
			}
			
			GameManager.Instance.EveryplayManager.metadata.asteroidsFallen++;
			
			// Checked after every add, so the count goes from 30 to 25 and never exceeds 30; the
			// oldest cows sit at index 0.
			if (cows.Count == maxCowsOnScreen)
			{
				for(int i = 0; i < 5; i++)
				{
					if(isMultiplayer)
					{
						NetworkServer.Destroy(cows[0]);
					}
					else
					{
						Destroy(cows[0]);
					}
					cows.RemoveAt(0);
				}
			}
		}
	}

	public void Invoke()
	{
		showerType = ShowerType.Cows;
		spawnTimer = spawnIntervalCows;
		cowsSpawned = 0;
		
		GameManager.Instance.EveryplayManager.metadata.cowMeteors = true;

		active = true;
	}

	/// <summary>
	/// Retract and Stop only stop spawning and leave existing cows in the scene; only Reset
	/// destroys them.
	/// </summary>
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
		foreach(GameObject go in cows)
		{
			Destroy(go);
		}

		cows.Clear();

		active = false;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
	{
		return positions;
	}
	
	public Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Cows;
	}
}
