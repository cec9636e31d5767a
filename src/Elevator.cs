/*
 * Pushes a Rigidbody2D along forceDirection up to a speed cap, and wraps it vertically between
 * -limits.y and limits.y.
 */
using UnityEngine;

public class Elevator : MonoBehaviour
{
    public Vector2 forceDirection;
    public Vector2 limits;

    public float ascensionForce = 10000f;
    public float speed = 10f;

    private Rigidbody2D _rigidbody;
    private Transform _transform;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _transform = GetComponent<Transform>();
    }

    private void Update()
    {
        if(_transform.position.y > limits.y)
        {
            // Lands 0.1 inside the opposite edge, so the next Update does not wrap it straight
            // back.
            TeleportToPosition(new Vector3(_transform.position.x, -limits.y + 0.1f, 0f));
        }
        else if(_transform.position.y < -limits.y)
        {
            TeleportToPosition(new Vector3(_transform.position.x, limits.y - 0.1f, 0f));
        }
    }

    private void TeleportToPosition(Vector3 newPosition)
    {
        _rigidbody.isKinematic = true;
        _transform.position = newPosition;
        _rigidbody.isKinematic = false;
    }

    private void FixedUpdate()
    {
        // Comparing squared values avoids a square root; the push stops once the body's speed
        // reaches the cap.
        if(_rigidbody.velocity.sqrMagnitude < speed * speed)
        {
            _rigidbody.AddForce(forceDirection * ascensionForce);
        }
    }

}
