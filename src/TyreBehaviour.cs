/*
 * Drives one wheel of a car and reports its contacts back to the car. The car pushes a spin speed
 * through SetVelocity, which Update applies and then resets, so the car has to send it every
 * frame. Contacts with ground, props and water go to the car's tyre callbacks, and the ground
 * state controls the optional dust particles. A wheel knocked loose by BreakJoint becomes a
 * detached part, which can knock wheels off the opposing car on a hard impact.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TyreBehaviour : MonoBehaviour
{
    public bool addWheelJointAutomatically = true;
    public WheelJoint2D wheelJoint;
    public float customSuspensionAngle = 90;
    public bool useCustomSuspensionAngle;
    /// <summary>
    /// Fixed dust orientations for the two spin directions, chosen by the sign of the velocity.
    /// </summary>
    private static Vector3 smokeEmitterRightRotation = new Vector3(330, 90f, 270f);
    private static Vector3 smokeEmitterLeftRotation = new Vector3(330, -90, 90f);
    private CarBehavior _carScript;
    private GameObject _myGameobject;
    private int _waterLayer;
    private bool _onGround = false;
    private Transform _transform;
    private Rigidbody2D _rigidBody2D;
    private ParticleSystem _particleSystem;
    private float _radius;
    /// <summary>
    /// Spin speed for the current frame only; zero leaves the wheel to physics.
    /// </summary>
    private float _givenVelocity;
    private bool _isDetached;

    private void Awake()
    {
        _waterLayer = LayerMask.NameToLayer("Water");
        _transform = transform;
        _radius = _transform.GetComponent<CircleCollider2D>().radius;
        _carScript = transform.parent.GetComponent<CarBehavior>();
        _myGameobject = gameObject;
        _rigidBody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        if (useCustomSuspensionAngle && wheelJoint != null)
        {
            JointSuspension2D suspension = wheelJoint.suspension;

            // A mirrored wheel reflects the suspension angle, so 60 becomes 120. The public field
            // itself is overwritten.
            if (_transform.localScale.x < 0)
            {
                customSuspensionAngle = 180 - customSuspensionAngle;
            }

            suspension.angle = customSuspensionAngle;
            wheelJoint.suspension = suspension;
        }

    }

    private void Update()
    {
        HandleVelocity(_givenVelocity);

        if (_particleSystem != null)
        {
            //Rotate and move the tyre smoke particle system to correct position
            if (_onGround)
            {
                _particleSystem.transform.position = new Vector3(_transform.position.x,
                    _transform.position.y - _radius);

                // Off the server the dust follows the car's negated input, and on the server it
                // follows the pushed velocity.
                if (!NetworkServer.active)
                {
                    HandleTyreSmokeEmission(-_carScript.Input);
                }
                else
                {
                    HandleTyreSmokeEmission(_givenVelocity);
                }
            }
            else
            {
                HandleTyreSmokeEmission(0);
            }        
        }

        // Cleared so that a wheel with no fresh SetVelocity call spins freely in the next frame.
        _givenVelocity = 0.0f;
    }


    private void OnDestroy()
    {
        if (_particleSystem != null)
        {
            // The dust is a separate instance rather than a child, so it has to be destroyed
            // together with the tyre.
            Destroy(_particleSystem.gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject collidingObject = collision.gameObject;
        Transform objectParentTransform = collidingObject.transform.parent;

        // An attached wheel only tracks ground contact, while a detached wheel instead checks
        // whether it hit a part of another car.
        if (gameObject.tag != "DetachedPart")
        {
            if (collidingObject.CompareTag("Ground") || collidingObject.CompareTag("DetachedPart") || collidingObject.CompareTag("Prop"))
            {
                _carScript.TyreTouchedGround(_myGameobject);
                _onGround = true;
            }
        }
        else if (objectParentTransform != null && objectParentTransform.tag.Equals("Car"))
        {
            CarBehavior car = objectParentTransform.GetComponent<CarBehavior>();

            if (car != null && car.GetPlayer() != _carScript.GetPlayer())
            {
                Rigidbody2D hitTyreRigidBody = collidingObject.GetComponent<Rigidbody2D>();

                // Impact is measured as squared relative speed times combined mass. For example,
                // speed 100 with masses 2 and 2 gives 40000, far below 60000 times a car mass of
                // 10. Above the limit, a one-in-four roll knocks the hit wheel off.
                Vector2 relativeVelocity = hitTyreRigidBody.velocity - _rigidBody2D.velocity;
                float relativeSpeedSq = relativeVelocity.magnitude * relativeVelocity.magnitude;
                float mass = hitTyreRigidBody.mass + _rigidBody2D.mass;

                float impactForce = relativeSpeedSq * mass;

                TyreBehaviour hitTyre = collidingObject.GetComponent<TyreBehaviour>();
                if (hitTyre != null && impactForce > 60000 * _carScript.totalMass && Random.Range(0f, 1f) < 0.25f)
                {
                    hitTyre.BreakJoint();
                }
            }
        } 
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("DetachedPart") || collision.gameObject.CompareTag("Prop"))
        {
            _carScript.TyreLeftGround(_myGameobject);
            _onGround = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == _waterLayer)
        {
            _carScript.TyreEnteredWater(_myGameobject);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == _waterLayer)
        {
            _carScript.TyreExitedWater(_myGameobject);
        }
    }

    public void InitTyreDust(GameObject particleSystem)
    {
        GameObject dust = Instantiate(particleSystem);
        _particleSystem = dust.GetComponent<ParticleSystem>();

        // Emission starts off, and Update switches it on only while the wheel is on the ground and
        // spinning.
        ParticleSystem.EmissionModule particleEmitter = _particleSystem.emission;
        particleEmitter.enabled = false;

        // Effects scale with wheel size: a radius of 2.5 gives 0.5, which halves the rate, speed
        // and size.
        float particleScale = _radius / 5;        
        _particleSystem.emissionRate *= particleScale;
        _particleSystem.startSpeed *= particleScale;
        _particleSystem.startSize *= particleScale;
    }

    public void SetVelocity(float velocity)
    {
        _givenVelocity = velocity;
    }

    private void HandleVelocity(float velocity)
    {
        if (_givenVelocity == 0) { return; }

        _rigidBody2D.angularVelocity = velocity;
    }

    public void BreakJoint()
    {
        // Invisible wheels and Football mode never detach, and a wheel comes off only once.
        if (_isDetached || gameObject.CompareTag("InvisibleTyre") || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Football)
        {
            return;
        }
        // Set before the other steps, so repeated calls do nothing.
        _isDetached = true;

        _carScript.RemoveTyre(this);
        gameObject.tag = "DetachedPart";

        // Continuous detection for two seconds keeps the fast loose wheel from passing through
        // colliders, and ToggleCollisionDetectionMode then switches back to discrete.
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        Invoke("ToggleCollisionDetectionMode", 2f);

        // Restore collisions
        Collider2D myCollider = GetComponent<Collider2D>();
        // Re-enables collisions with every collider among the parent's children, so the loose
        // wheel can hit its former car.
        foreach (Transform child in transform.parent)
        {
            if (child.gameObject.GetComponent<Collider2D>() != null)
            {
                Physics2D.IgnoreCollision(myCollider, child.gameObject.GetComponent<Collider2D>(), false);
                Debug.Log("collisions restored to " + child.gameObject.name);

            }
        }
        // Counts the lost wheel in the match metadata.
        GameManager.Instance.EveryplayManager.metadata.wheelsLost++;
    }

    private void HandleTyreSmokeEmission(float velocity)
    {
        if (_particleSystem != null)
        {
            ParticleSystem.EmissionModule particleEmitter = _particleSystem.emission;

            if (velocity < 0)
            {
                _particleSystem.transform.eulerAngles = smokeEmitterLeftRotation;
                particleEmitter.enabled = true;
            }
            else if (velocity > 0)
            {
                _particleSystem.transform.eulerAngles = smokeEmitterRightRotation;
                particleEmitter.enabled = true;
            }
            else
            {
                particleEmitter.enabled = false;
            }            
        }
    }

    private void ToggleCollisionDetectionMode()
    {
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Discrete;
    }
}
