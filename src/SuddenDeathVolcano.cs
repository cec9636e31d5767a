/*
 * A sudden-death hazard that, once Invoke is called, launches a rock from the top centre of the
 * screen every half second with a random sideways and upward force. Rocks are kept in spawn order
 * and on the server are also spawned on clients; when 30 exist the oldest five are removed.
 * Retract and Stop only halt spawning, and Reset also destroys every rock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SuddenDeathVolcano : MonoBehaviour, ISuddenDeath {
	public enum ShowerType
	{
		Volcano,
	}

	private ShowerType showerType;

	private GameObject asteroidPrefab;
	private List<GameObject> asteroids;

	private bool active;

	private float screenLeft;
	private float screenRight;

	private int cowsSpawned;

	private float spawnTimer;

	private float spawnIntervalAsteroids = 0.5f;

	private int maxAsteroidsOnScreen = 30;

	// Use this for initialization
	void Awake () {
		// Screen edges are read once, from the main camera as it stands at Awake.
		screenLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)).x;
		screenRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, Camera.main.nearClipPlane)).x;

		asteroidPrefab = (GameObject)Resources.Load("Sudden Death Prefabs/VolcanoAsteroid");
		asteroids = new List<GameObject>(maxAsteroidsOnScreen/2);
		Debug.Log("capacity: " + asteroids.Capacity);
	}
	
	// Update is called once per frame
	void Update () {
		if(!active)
			return;
		
		spawnTimer -= Time.deltaTime;
		if(spawnTimer <= 0) {
			if(showerType == ShowerType.Volcano) {
				GameObject asteroid = Instantiate(asteroidPrefab, new Vector3((screenLeft+screenRight)/2,65,0), Quaternion.identity);
				asteroid.transform.parent = gameObject.transform;
				asteroids.Add(asteroid);
				float xForce = Random.Range(-400000f,400000f);
				float yForce = Random.Range(1000000f,1600000f);
				asteroid.GetComponent<Rigidbody2D>().AddForce(new Vector2(xForce, yForce));

				spawnTimer = spawnIntervalAsteroids;

				// network
				if (NetworkServer.active) {
					// Adds the networking components and registers the instance under a hash built
					// from the shower type before spawning it on clients.
					asteroid.AddComponent<SyncTransform>();
					asteroid.AddComponent<NetworkIdentity>();
					ClientScene.RegisterPrefab(asteroid, NetworkHash128.Parse("Asteroid"+showerType));
					NetworkServer.Spawn(asteroid);
				}
			}

			// Checked after each add, so the count climbs to 30, drops to 25, and at one rock per
			// 0.5 s is trimmed again every 2.5 s.
			if(asteroids.Count == maxAsteroidsOnScreen) {
				// The five oldest rocks are removed.
				for(int i=0; i<5; ++i) {
					if (NetworkServer.active) {
						NetworkServer.Destroy(asteroids[0]);
					} else {
						Destroy(asteroids[0]);
					}
					// RemoveAt(0) shifts the list, so index 0 is the next oldest rock on each
					// pass.
					asteroids.RemoveAt(0);
				}
			}
		}
	}

	public void Invoke() {
		showerType = ShowerType.Volcano;
		// The first rock comes after a random delay of 0.05 to 0.6 s.
		spawnTimer = Random.Range(0.05f,0.6f);
		active = true;
	}

	public void Retract(bool fastRetract) {
		active = false;
	}
	
	public void Stop() {
		active = false;
	}

	public void Reset() {
		foreach(var asteroid in asteroids) {
			if (NetworkServer.active) {
				NetworkServer.Destroy(asteroid);
			} else {
				Destroy(asteroid);
			}
		}
		asteroids.Clear();
		active = false;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
		// Returns the positions unchanged, so this hazard blocks no spawn point.
		return positions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Volcano;
	}
}
