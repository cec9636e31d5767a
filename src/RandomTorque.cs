/*
 * Spins its Rigidbody2D every frame with a torque drawn at random between forceRange.x and
 * forceRange.y.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RandomTorque : MonoBehaviour
{
    public Vector2 forceRange;

    private Rigidbody2D _rb;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        _rb.AddTorque(Random.Range(forceRange.x, forceRange.y));
    }
}
