using UnityEngine;

/// <summary>
/// A turret mounted on a car; the bullets it fires take their impact smoke from its pool.
/// </summary>
public class TurretBehaviour : MonoBehaviour
{
    public BulletImpactSmokePool _bulletImpactSmokePool;
}
