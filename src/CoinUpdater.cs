using System.Collections;
using UnityEngine;

/// <summary>
/// Counter that a gained item flies to: the flying icon starts where the item was won and ends on
/// this counter.
/// </summary>
public class CoinUpdater : MonoBehaviour
{
	public GameObject flyingIconPrefab;
	public float flightTime = 0.5f;

	public void runGetAnimation(Vector3 position)
	{
		GameObject icon = Instantiate(flyingIconPrefab, position, Quaternion.identity, transform.parent);
		StartCoroutine(Fly(icon.transform, position));
	}

	private IEnumerator Fly(Transform icon, Vector3 from)
	{
		float t = 0f;
		while (t < flightTime)
		{
			t += Time.unscaledDeltaTime;
			icon.position = Vector3.Lerp(from, transform.position, t / flightTime);
			yield return null;
		}
		Destroy(icon.gameObject);
	}
}
