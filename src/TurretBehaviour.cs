using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Fires pooled bullets straight ahead from the car it is mounted on, for as long as that car
/// stays alive. Like the Krampus turret it runs only where no pure client is active.
/// </summary>
public class TurretBehaviour : MonoBehaviour
{
    public float initialDelay = 1f;
    public float timeBetweenShots = 0.5f;
    public float bulletVelocity;
    public float recoilForce;

    public GameObject bulletPrefab;
    public GameObject bulletImpactSmokePrefab;
    public ParticleSystem turretSmoke;

    public BulletImpactSmokePool _bulletImpactSmokePool;
    private Utils.DynamicGameObjectPool _bulletPool;

    private Transform _transform;
    private CarBehavior _carBehavior;
    private Rigidbody2D _parentRigidBody2D;

    private void Awake()
    {
        if (NetworkClient.active && !NetworkServer.active)
        {
            enabled = false;
            return;
        }
        _transform = GetComponent<Transform>();
        _carBehavior = GetComponentInParent<CarBehavior>();
        _parentRigidBody2D = GetComponentInParent<Rigidbody2D>();
    }

    private void Start()
    {
        _bulletPool = new Utils.DynamicGameObjectPool(bulletPrefab, 10, 1, _transform);
        _bulletImpactSmokePool = new BulletImpactSmokePool(bulletImpactSmokePrefab, 10, 1, _carBehavior.transform);
        StartCoroutine(FireBullet());
    }

    private IEnumerator FireBullet()
    {
        yield return new WaitForSeconds(initialDelay);

        while (_carBehavior.alive)
        {
            _parentRigidBody2D.AddForce(-(_transform.localScale.x * _transform.right) * recoilForce, ForceMode2D.Impulse);

            if (turretSmoke != null)
            {
                turretSmoke.Play();
            }

            GameObject bullet = _bulletPool.AcquireObject();
            BulletBehaviour bulletBehaviour = bullet.GetComponent<BulletBehaviour>();
            bulletBehaviour.owner = _carBehavior;
            bullet.transform.position = _transform.position;
            Vector3 velocity = _transform.localScale.x * _transform.right * bulletVelocity;
            bulletBehaviour.SetBulletVelocity(velocity);

            if (NetworkServer.active)
            {
                bulletBehaviour.originalPosition = bullet.transform.position;
                bulletBehaviour.originalRotation = bullet.transform.rotation.z;
                bulletBehaviour.originalVelocity = velocity;

                ClientScene.RegisterPrefab(bullet, NetworkHash128.Parse(bulletPrefab.name));
                NetworkServer.Spawn(bullet);
            }

            yield return new WaitForSeconds(timeBetweenShots);
        }
    }
}
