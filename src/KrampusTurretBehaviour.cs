/*
 * Fires pooled bullets from a turret mounted on a car for as long as the car is alive. Awake
 * disables the component on pure clients, so firing runs only on the server or offline. Start
 * builds bullet and impact smoke pools whose colour follows the turret's facing, then starts the
 * FireBullet coroutine. For each shot, that coroutine pushes the car back, places and launches a
 * bullet, spawns it over the network when running as server, and raises OnTurretShoot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class KrampusTurretBehaviour : MonoBehaviour
{
    public delegate void DoOnTurretShoot();
    /// <summary>
    /// Starts with an empty handler, so invoking it works without any subscriber.
    /// </summary>
    public event DoOnTurretShoot OnTurretShoot = delegate { };

    /// <summary>
    /// The initial delay before shooting bullets
    /// </summary>
    public float initialDelay = 1f;

    /// <summary>
    /// The time between every consecutive bullet shot
    /// </summary>
    public float timeBetweenShots = 0.5f;

    /// <summary>
    /// Upper bound of the random extra wait added to timeBetweenShots.
    /// </summary>
    public float randomDelay = 0.5f;

    public GameObject blueBulletPrefab;

    /// <summary>
    /// Pre-instantiated blue impact smoke on bullet deactivation
    /// </summary>
    public GameObject blueBulletImpactSmokePrefab;

    /// <summary>
    /// Shoot smoke emitting only in the beginning of turret shoot
    /// </summary>
    public ParticleSystem turretSmoke;

    public GameObject bulletSmokePrefab;
	
    public float bulletVelocity;
    public string cannonSoundName;
    public float recoilForce;
    public float soundVolume = 0.5f;
    public bool randomizeFireDir;
    public Transform[] randomFireDirections;

    private Utils.DynamicGameObjectPool _bulletPool;
    private Utils.DynamicGameObjectPool _bulletSmokePool;
    public Utils.DynamicGameObjectPool _bulletImpactSmokePool;

    private Transform _transform;
    private CarBehavior _carBehavior;
    private Rigidbody2D _parentRigidBody2D;
    public GameObject[] bulletsIgnoreCollisions;

    private void Awake() {
        // A client that is not also the host never fires here, since bullets spawned by the server
        // reach it instead.
        if (NetworkClient.active && !NetworkServer.active)
        {
            enabled = false;
            return;
        }
        _transform = GetComponent<Transform>();
        _carBehavior = gameObject.GetComponentInParent<CarBehavior>();
        _parentRigidBody2D = GetComponentInParent<Rigidbody2D>();
    }

    private void Start()
    {
        Transform parentCarTransform = GetComponentInParent<CarBehavior>().gameObject.transform;

        // A positive x scale uses the blue prefabs as assigned. A mirrored turret loads red
        // versions from Resources under Car Prefab Parts, named by replacing Blue with Red in the
        // blue prefab names.
        if (_transform.localScale.x > 0)
        {
            if (GameManager.Instance.selectedGameMode == Utils.GameMode.Multiplayer) {
            }
				
            // Bullets are pooled under the turret transform, and impact smoke under the car.
            _bulletPool = new Utils.DynamicGameObjectPool(blueBulletPrefab, 10, 1, _transform);
            _bulletImpactSmokePool = new Utils.DynamicGameObjectPool(blueBulletImpactSmokePrefab, 10, 1, parentCarTransform);
        }
        else
        {
            string redBullet = blueBulletPrefab.name.Replace("Blue", "Red");
            GameObject redBulletPrefab = Resources.Load<GameObject>("Car Prefab Parts/" + redBullet);

            if (GameManager.Instance.selectedGameMode == Utils.GameMode.Multiplayer) {
            }
				
            _bulletPool = new Utils.DynamicGameObjectPool(redBulletPrefab, 10, 1, _transform);

            string redImpactSmoke = blueBulletImpactSmokePrefab.name.Replace("Blue", "Red");
            GameObject redImpactSmokePrefab = Resources.Load<GameObject>("Car Prefab Parts/" + redImpactSmoke);

            _bulletImpactSmokePool = new Utils.DynamicGameObjectPool(redImpactSmokePrefab, 10, 1, parentCarTransform);
        }
			

        StartCoroutine(FireBullet());
    }

    private IEnumerator FireBullet()
    {
        // With the default initialDelay of 1, the first shot comes 1 to 2 seconds after start.
        yield return new WaitForSeconds(initialDelay + Random.Range(0f, 1f));

        // Checked again after each wait, so the loop stops once the helmet marks the car dead.
        while (_carBehavior.alive)
        {
            // Recoil force to move shoot in right direction
            _parentRigidBody2D.AddForce(-(_transform.localScale.x * _transform.right) * recoilForce, ForceMode2D.Impulse);

            if (turretSmoke != null)
            {
                turretSmoke.Play();
            }
				
            GameObject bullet = _bulletPool.AcquireObject();
            BulletBehaviour bulletBehaviour = bullet.GetComponent<BulletBehaviour>();
            bulletBehaviour.owner = _carBehavior;

            Vector3 velocity;

            if (randomizeFireDir)
            {
                // Picks a random spawn point and adds the car's current velocity, so the bullet
                // leaves moving along with the car.
                Transform randomFireTransform = randomFireDirections[Random.Range(0, randomFireDirections.Length)];

                bullet.transform.position = randomFireTransform.position;

                velocity = randomFireTransform.localScale.x * randomFireTransform.right * bulletVelocity
                    + new Vector3(_parentRigidBody2D.velocity.x, _parentRigidBody2D.velocity.y, 0);
                bulletBehaviour.SetBulletVelocity(velocity);
            }
            else
            {
                bullet.transform.position = _transform.position;
                velocity = _transform.localScale.x * _transform.right * bulletVelocity;
                bulletBehaviour.SetBulletVelocity(velocity);
            }


            if (!GameManager.Instance.matchSettings.demoMode)
            {
            }

            if (NetworkServer.active)
            {

                // Stores the spawn position, the rotation's z component and the velocity on the
                // bullet, then spawns it on clients under an asset id parsed from its name without
                // the clone suffix.
                bulletBehaviour.originalPosition = bullet.transform.position;
                bulletBehaviour.originalRotation = bullet.transform.rotation.z;
                bulletBehaviour.originalVelocity = velocity;

                ClientScene.RegisterPrefab(bullet, NetworkHash128.Parse(bullet.name.Replace("(Clone)", "")));
                NetworkServer.Spawn(bullet);
            }

            // Callback for turret shoot
            if (OnTurretShoot != null){
                OnTurretShoot();
            }

            // With the defaults this waits between 0.5 and 1.0 seconds before the next shot.
            yield return new WaitForSeconds(timeBetweenShots + Random.Range(0f, randomDelay));
        }

    }
}
