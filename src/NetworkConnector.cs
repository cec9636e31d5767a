using UnityEngine;

/// <summary>
/// Finds an online match and reports its progress on the multiplayer info screen.
/// </summary>
public class NetworkConnector : MonoBehaviour
{
	public void FindGame(GameObject screen)
	{
		throw new System.NotImplementedException("Online matches");
	}
}
