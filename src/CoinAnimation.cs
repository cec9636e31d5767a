using UnityEngine;

/// <summary>
/// Shakes the coin icon around its resting place while the coin counter changes.
/// </summary>
public class CoinAnimation : MonoBehaviour
{
	public float shakeAmount = 3f;
	public float shakeDuration = 0.5f;

	private bool _shaking;
	private float _shakeTimeLeft;
	private Vector3 _restPosition;

	/// <summary>
	/// Shakes for shakeDuration seconds.
	/// </summary>
	public void StartShaking()
	{
		SetShaking(true);
		_shakeTimeLeft = shakeDuration;
	}

	/// <summary>
	/// True shakes until SetShaking(false).
	/// </summary>
	public void SetShaking(bool shaking)
	{
		if (shaking && !_shaking)
		{
			_restPosition = transform.localPosition;
		}
		else if (!shaking && _shaking)
		{
			transform.localPosition = _restPosition;
		}
		_shaking = shaking;
		_shakeTimeLeft = 0f;
	}

	void Update()
	{
		if (!_shaking)
		{
			return;
		}
		if (_shakeTimeLeft > 0f)
		{
			_shakeTimeLeft -= Time.deltaTime;
			if (_shakeTimeLeft <= 0f)
			{
				SetShaking(false);
				return;
			}
		}
		transform.localPosition = _restPosition + (Vector3)(Random.insideUnitCircle * shakeAmount);
	}
}
