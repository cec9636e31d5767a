using UnityEngine;

/// <summary>
/// Empty component added to each generated object so the two timed paths both create a
/// MonoBehaviour.
/// </summary>
public class GameObjectComponentToAdd : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
