/*
 * A networked projectile. It sets its start state from synced values on clients and keeps its
 * rotation aligned with its velocity. It is disabled after 10 seconds or on collision. On impact
 * it plays pooled smoke from its parent turret, then either explodes, pushing rigidbodies within a
 * radius, or gives the hit body one impulse. DisableBullet unspawns it on the host, destroys it on
 * a client-only connection, and deactivates it in every case.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class BulletBehaviour : NetworkBehaviour
{
    public CarBehavior owner;

    [SyncVar]
    public Vector3 originalPosition;

    [SyncVar]
    public float originalRotation;

    [SyncVar]
    public Vector3 originalVelocity;

    public bool destroyOnCollision = true;
    public bool explosive;
    public float explosionForce;
    public float explosionRadius;
    public float impactForce = 250000.0f;
    public GameObject explosionPrefab;

    private bool _canBreakTyres;
    private Vector2 _dir;
    private ParticleSystem _particleSystem;
    private float _alive;
    private float _lifeSpan = 10.0f;

    void Awake()
    {
        _particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    void Start()
    {
        // The SyncVar start values drive position and velocity only when a network client is
        // running.
        if (NetworkClient.active)
        {
            transform.position = originalPosition;
            Quaternion orientation = transform.rotation;
            Vector3 euler = orientation.eulerAngles;
            euler.Set(transform.rotation.x, transform.rotation.y, originalRotation);
            SetBulletVelocity(originalVelocity);
        }
    }

    /// <summary>
    /// The position terms cancel, so the angle is that of velocity itself: velocity (0, 5) gives 90
    /// degrees, aiming the bullet's x axis along its flight. _dir is cached for the impact push and
    /// the smoke orientation, and zero velocity leaves it zero.
    /// </summary>
    public void SetBulletVelocity(Vector3 velocity)
    {
        Vector3 from = transform.position + velocity - transform.position;
        float angle = Mathf.Atan2(from.y, from.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        Rigidbody2D body = GetComponent<Rigidbody2D>();
        body.velocity = velocity;

        _dir = body.velocity.normalized;
    }

    void Update()
    {
        // Lifetime uses scaled time, so pausing with timeScale 0 also pauses expiry.
        _alive += Time.deltaTime;
        if (_alive >= _lifeSpan)
        {
            Debug.Log("lifespan ended");

            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            _alive = 0.0f;
            DisableBullet();
        }
        else
        {
            Vector2 v = gameObject.GetComponent<Rigidbody2D>().velocity;
            //the angle in degrees
            if (v != Vector2.zero)
            {
                float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        Vector2 dir = GetComponent<Rigidbody2D>().velocity.normalized;

        // The smoke pool is looked up on the parents, TurretBehaviour first and then
        // KrampusTurretBehaviour; with neither, no smoke plays.
        TurretBehaviour turret = GetComponentInParent<TurretBehaviour>();
        if (turret != null)
        {
            GameObject impactSmoke = turret._bulletImpactSmokePool.AcquireObject();
            impactSmoke.transform.position = transform.position;
            impactSmoke.transform.rotation = Quaternion.identity;
            impactSmoke.GetComponent<ImpactSmokeBehaviour>().PlayImpactSmokeAnimation();
        }
        else
        {
            KrampusTurretBehaviour krampusTurret = GetComponentInParent<KrampusTurretBehaviour>();
            if (krampusTurret != null)
            {
                GameObject impactSmoke = krampusTurret._bulletImpactSmokePool.AcquireObject();
                impactSmoke.transform.position = transform.position;
                impactSmoke.transform.rotation = Quaternion.Euler(-1.0f * _dir.x, 0.0f, -1.0f * _dir.y);
                // Turns the smoke's forward axis toward the parent turret's position.
                impactSmoke.transform.LookAt(transform.parent.position);
                impactSmoke.GetComponent<ImpactSmokeBehaviour>().PlayImpactSmokeAnimation();
            }
        }

        // With destroyOnCollision false, a hit only plays smoke; no force is applied and the
        // bullet stays active.
        if (destroyOnCollision)
        {
            if (explosive)
            {
                // Explosion!
                Explode();
            }
            else
            {
                if (other.rigidbody != null)
                {
                    // Uses the direction cached at launch, not the velocity after contact.
                    other.rigidbody.AddForce(_dir * impactForce, ForceMode2D.Impulse);
                }               
            }
                
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            DisableBullet();
        }
    }

    /// <summary>
    /// The push is tilted upward by adding 40 to the offset's y and rescaling to the original
    /// distance. For example, a body 30 units to the right gets direction (0.6, 0.8). Distances
    /// under 50 are treated as 20, so it receives explosionForce × mass / 20 when the fixed step
    /// equals Utils.GlobalConstants.FixedDeltaTime; a doubled step halves that. A body exactly at
    /// the centre gets no push.
    /// </summary>
    void Explode () {
        Transform explosiveTransform = transform;
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        AudioManager.Instance.FXPlayOneShot("mine_explosion3", 1.0f, UnityEngine.Random.Range(0.7f, 1.0f), 0.0f, false);
        Vector3 explosionPos = explosiveTransform.position;
        Collider2D[] colliders = Physics2D.OverlapCircleAll(explosionPos, explosionRadius);
        foreach (Collider2D hitCollider in colliders) {
            Rigidbody2D rb = hitCollider.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                Vector2 pointOrigin = rb.position - (Vector2)explosiveTransform.position;
                var dist = pointOrigin.magnitude;
                pointOrigin = new Vector2(pointOrigin.x, pointOrigin.y + 40.0f);
                pointOrigin = pointOrigin.normalized * dist;
                float forceDistance = pointOrigin.magnitude < 50.0f ? 20.0f : pointOrigin.magnitude;
                float force = explosionForce * rb.mass / (Time.fixedDeltaTime / Utils.GlobalConstants.FixedDeltaTime) / forceDistance;
                Vector2 finalForce = pointOrigin.normalized * force;
                rb.AddForce(finalForce, ForceMode2D.Impulse);

                if (_canBreakTyres && rb.name.StartsWith("Tyre")) {
                    // Range(0, 10) yields 0 to 9, so each tyre within 50 units has a 1 in 10
                    // chance of breaking its joint.
                    int breakJointRoll = UnityEngine.Random.Range (0, 10);
                    if (breakJointRoll == 0 && pointOrigin.magnitude < 50.0f) {
                        TyreBehaviour otherTyre = rb.GetComponent<TyreBehaviour>();
                        if (otherTyre != null) {
                            otherTyre.BreakJoint();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Offline, the bullet is only deactivated and its lifetime counter reset.
    /// </summary>
    void DisableBullet()
    {
        if (NetworkClient.active)
        {
            if (NetworkServer.active)
            {
                NetworkServer.UnSpawn(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        _alive = 0.0f;
        gameObject.SetActive(false);
    }
}
