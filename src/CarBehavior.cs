using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the car root, tagged "Car"; the body, the helmet and the tyres are its direct children.
/// </summary>
public class CarBehavior : MonoBehaviour
{
    public string nameKey;
    public string localizationKey;
    public int size;
    /// <summary>
    /// The mass the car's joints scale their breaking thresholds by.
    /// </summary>
    public float totalMass;
    /// <summary>
    /// A boat-like car that survives upright in water.
    /// </summary>
    public bool isWaterVehicle;
    public bool alive = true;

    /// <summary>
    /// 1 for the blue player, 2 for the red one.
    /// </summary>
    [SerializeField]
    private int _player;
    /// <summary>
    /// The wheels' spin, in degrees a second, at full drive.
    /// </summary>
    [SerializeField]
    private float _wheelSpeed = 1500f;

    private ICarController _controller;
    private List<TyreBehaviour> _tyres = new List<TyreBehaviour>();
    private List<GameObject> _tyresOnGround = new List<GameObject>();
    private List<GameObject> _tyresInWater = new List<GameObject>();
    private bool _bodyInWater;

    public bool AIControlled { get; set; }

    /// <summary>
    /// The drive input of this frame; its sign is opposite to the wheels' spin.
    /// </summary>
    public float Input { get; set; }

    public Rigidbody2D Body { get; private set; }

    public Rigidbody2D Helmet { get; private set; }

    /// <summary>
    /// The share of the car's wheels off the ground: 1 when airborne, or when no wheel is left.
    /// </summary>
    public double GroundAirRatio
    {
        get
        {
            if (_tyres.Count == 0)
            {
                return 1.0d;
            }
            return 1.0d - (double)_tyresOnGround.Count / _tyres.Count;
        }
    }

    private void Awake()
    {
        BodyBehaviour body = GetComponentInChildren<BodyBehaviour>();
        if (body != null)
        {
            Body = body.GetComponent<Rigidbody2D>();
        }

        HelmetBehavior helmet = GetComponentInChildren<HelmetBehavior>();
        if (helmet != null)
        {
            Helmet = helmet.GetComponent<Rigidbody2D>();
        }

        foreach (Transform child in transform)
        {
            TyreBehaviour tyre = child.GetComponent<TyreBehaviour>();
            if (tyre != null)
            {
                _tyres.Add(tyre);
            }
        }
    }

    private void FixedUpdate()
    {
        if (_controller == null)
        {
            return;
        }

        float control = _controller.GetControl();
        Input = -control;
        foreach (TyreBehaviour tyre in _tyres)
        {
            tyre.SetVelocity(control * _wheelSpeed);
        }
    }

    private void OnDestroy()
    {
        if (_controller != null)
        {
            _controller.Destroy();
        }
    }

    public void SetPlayer(int player)
    {
        _player = player;
    }

    /// <summary>
    /// The controller asked for the drive each fixed step; it is destroyed with the car.
    /// </summary>
    public void SetController(ICarController controller)
    {
        _controller = controller;
    }

    public int GetPlayer()
    {
        return _player;
    }

    public bool IsOnGround()
    {
        return _tyresOnGround.Count > 0;
    }

    public void TyreTouchedGround(GameObject tyre)
    {
        if (!_tyresOnGround.Contains(tyre))
        {
            _tyresOnGround.Add(tyre);
        }
    }

    public void TyreLeftGround(GameObject tyre)
    {
        _tyresOnGround.Remove(tyre);
    }

    public void TyreEnteredWater(GameObject tyre)
    {
        if (!_tyresInWater.Contains(tyre))
        {
            _tyresInWater.Add(tyre);
        }
    }

    public void TyreExitedWater(GameObject tyre)
    {
        _tyresInWater.Remove(tyre);
    }

    /// <summary>
    /// Lets a wheel go: its joint no longer holds it and it stops counting as the car's. The wheel
    /// stays parented under the car.
    /// </summary>
    public void RemoveTyre(TyreBehaviour tyreBehaviour)
    {
        GameObject tyre = tyreBehaviour.gameObject;
        _tyres.Remove(tyreBehaviour);
        _tyresOnGround.Remove(tyre);
        _tyresInWater.Remove(tyre);

        if (tyreBehaviour.wheelJoint != null)
        {
            tyreBehaviour.wheelJoint.enabled = false;
        }
    }

    // Sent by BodyBehaviour.
    private void BodyEnteredWater()
    {
        _bodyInWater = true;
    }

    private void BodyExitedWater()
    {
        _bodyInWater = false;
    }
}
