using UnityEngine;

/// <summary>
/// Shakes the coin icon around its resting place while the coin counter changes.
/// </summary>
public class CoinAnimation : MonoBehaviour
{
	public float shakeAmount = 3f;

	private bool _shaking;
	private Vector3 _restPosition;

	public void StartShaking()
	{
		SetShaking(true);
	}

	public void SetShaking(bool flag)
	{
		if (flag && !_shaking)
		{
			_restPosition = transform.localPosition;
		}
		else if (!flag && _shaking)
		{
			transform.localPosition = _restPosition;
		}
		_shaking = flag;
	}

	void Update()
	{
		if (_shaking)
		{
			transform.localPosition = _restPosition + (Vector3)(Random.insideUnitCircle * shakeAmount);
		}
	}
}
