using UnityEngine;

/// <summary>
/// Pool of the impact smoke that a turret's bullets leave where they hit.
/// </summary>
public class BulletImpactSmokePool : Utils.DynamicGameObjectPool
{
	public BulletImpactSmokePool(GameObject prefab, int initialSize, int growSize, Transform parent)
		: base(prefab, initialSize, growSize, parent)
	{
	}
}
