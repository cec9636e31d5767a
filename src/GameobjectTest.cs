/*
 * Times two ways of creating many objects: J clones the prefab amount times, and K builds bare
 * GameObjects and adds GameObjectComponentToAdd to each. Both place the objects at (100, 100, 0)
 * and log and display the elapsed real time. Every object is kept in a list until ClearScene
 * destroys them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameobjectTest : MonoBehaviour {
    public GameObject prefab;
    public int amount = 1000;
    public Text timeText;
    List<GameObject> objects;

	// Use this for initialization
	void Awake () {
        objects = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.J)) {
            CreatePrefabs();
        }

        if(Input.GetKeyDown(KeyCode.K)) {
            CreateGameObjects();
        }
	}

    public void CreatePrefabs() {
        // realtimeSinceStartup, unlike Time.time, advances within a frame, so the difference
        // covers this loop alone.
        float startTime = Time.realtimeSinceStartup;
        Debug.Log("Creating prefabs at " + startTime);

        for(int i = 0; i < amount; ++i) {
            GameObject newObject = GameObject.Instantiate(prefab, new Vector3(100, 100, 0), Quaternion.identity);
            // Objects pile up across presses until ClearScene.
            objects.Add(newObject);
        }
        float endTime = Time.realtimeSinceStartup;
        float elapsedTime = endTime - startTime;
        Debug.Log("Finished creating prefabs at " + endTime);
        Debug.Log("prefabs time: " + elapsedTime);
        timeText.text = "elapsed time: " + elapsedTime;
    }

    public void CreateGameObjects() {
        float startTime = Time.realtimeSinceStartup;
        Debug.Log("Creating prefabs at " + startTime);

        for(int i = 0; i < amount; ++i) {
            GameObject newObject = new GameObject();
            newObject.transform.position = new Vector3(100, 100, 0);
            newObject.AddComponent<GameObjectComponentToAdd>();
            objects.Add(newObject);
        }
        float endTime = Time.realtimeSinceStartup;
        float elapsedTime = endTime - startTime;
        Debug.Log("Finished creating prefabs at " + endTime);
        Debug.Log("gameobjects time: " + elapsedTime);
        timeText.text = "elapsed time: " + elapsedTime;
    }

    public void ClearScene() {
        // The list is copied and cleared before destroying, so it is empty afterwards even though
        // Destroy takes effect at frame end.
        GameObject[] objectsToDestroy = objects.ToArray();
        objects.Clear();

        for(int i = 0; i < objectsToDestroy.Length; ++i) {
            GameObject.Destroy(objectsToDestroy[i]);
        }
    }
}
