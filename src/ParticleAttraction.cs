/*
 * Pulls every live particle of the attached system toward the center of a target RectTransform,
 * which defaults to the parent. The target is kept as an offset from this object's position, so
 * UpdatePosition and RestoreDefaultPosition recompute it after moving the emitter. Particles speed
 * up with age. One that would reach the target is snapped there and expired, and it grows the coin
 * image.
 */
using UnityEngine;
[RequireComponent(typeof(ParticleSystem))]
public class ParticleAttraction : MonoBehaviour
{
    public Transform target;
    private Vector3 _targetPosition;
    private  ParticleSystem _particleSystem;
    private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[1000];
  
    public float _maxSpeed = 12;
    public float _speed = 70.0f;
    private Vector3 _direction;
    private Vector3 _movement;
    private float _particleTotalLifetime;
    private Vector3 _defaultPosition;
    public RectTransform coinImage;
    private  CoinSize _coinSize;

    public void RestoreDefaultPosition()
    {
        transform.position = _defaultPosition;
        CalculateTargetPosition();
    }
    void Start()
    {
        if(coinImage != null )
        {
            _coinSize = coinImage.GetComponent<CoinSize>();
        }
        _defaultPosition = transform.position;
        _particleSystem = GetComponent<ParticleSystem>();
        // Update uses this to derive each particle's age as start lifetime minus remaining
        // lifetime.
        _particleTotalLifetime = _particleSystem.startLifetime;
        CalculateTargetPosition();
    }

    void CalculateTargetPosition()
    {
        if (target == null)
        {
            target = transform.parent;
        }
        Vector3 centerPoint = target.GetComponent<RectTransform>().rect.center;
        _targetPosition = target.GetComponent<RectTransform>().TransformPoint(centerPoint);
        _targetPosition -= transform.position;
        _targetPosition.z = 0f;
    }
    public void UpdatePosition(Vector3 position)
    {
        transform.position = position;
        CalculateTargetPosition();

    }


    void Update()
    {
        // A new array sized to the current count is allocated every frame, replacing the initial
        // 1000-slot buffer.
        _particles = new ParticleSystem.Particle[_particleSystem.particleCount];
        int count = _particleSystem.GetParticles(_particles);

        for (int i = 0; i < count; i++)
        {
            ParticleSystem.Particle particle = _particles[i];

            _direction = (_targetPosition - particle.position).normalized;
            // Nothing moves in the first 0.15 seconds, because the negative step clamps to 0. With
            // lifetime 1, speed 70 and a 16 ms frame, a particle 0.5 s old moves about 0.39 units,
            // capped at _maxSpeed.
            float step = Mathf.Clamp(Time.deltaTime * (_particleTotalLifetime - particle.lifetime - 0.15f)*  _speed, 0, _maxSpeed);

            _movement = _direction * step;
            float distance = Vector3.Distance(_targetPosition, particle.position);
            if (_movement.magnitude < distance)
            {
                particle.position += _movement;
            }
            else
            {
                particle.position = _targetPosition;// destroyed very close to the target
                particle.velocity = Vector3.zero;
                // Pushes the remaining lifetime far below zero so the particle expires.
                particle.lifetime -= 999;
                if (coinImage != null)
                {
                    _coinSize.IncreaseSize();
                }
            }
            _particles[i] = particle;
        }
        _particleSystem.SetParticles(_particles, count);
    }
}
