using System.Collections;
using UnityEngine;

/// <summary>
/// Smoke puff where a bullet hits. It plays once and then deactivates itself, which returns it
/// to its pool.
/// </summary>
public class ImpactSmokeBehaviour : MonoBehaviour
{
	public float lifeTime = 1.0f;

	private ParticleSystem _particleSystem;

	void Awake()
	{
		_particleSystem = GetComponentInChildren<ParticleSystem>();
	}

	public void PlayImpactSmokeAnimation()
	{
		if (_particleSystem != null)
		{
			_particleSystem.Play();
		}
		StopAllCoroutines();
		StartCoroutine(DeactivateAfterLifeTime());
	}

	private IEnumerator DeactivateAfterLifeTime()
	{
		yield return new WaitForSeconds(lifeTime);
		gameObject.SetActive(false);
	}
}
