using UnityEngine;
using System.Linq;
using Utils;

public class JointSpring : MonoBehaviour {

    private HingeJoint2D _joint;
    private Rigidbody2D _body;
    private CarBehavior _car;

	// Use this for initialization
	void Start () {
        _joint = GetComponent<HingeJoint2D>();
        _body = GetComponent<Rigidbody2D>();
        _car = GetComponentInParent<CarBehavior>();
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        float distance = 0;
        float jointLimitMin = Mathf.Min(_joint.limits.max, _joint.limits.min);
        float jointLimitMax = Mathf.Max(_joint.limits.max, _joint.limits.min);

        // Past a limit, a torque that grows with the square of the overshoot pushes the body back.
        if (_joint.jointAngle > jointLimitMax)
        {
            distance = _joint.jointAngle - jointLimitMax;
        }
        else if (_joint.jointAngle < jointLimitMin)
        {
            distance = _joint.jointAngle - jointLimitMin;
        }

        if (distance != 0)
        {
            if (_car.GetPlayer() == 2)
            {
                // Player 2's car is mirrored, so the sign is flipped.
                distance = -distance;
            }

            // Sign times distance squared keeps the direction. An overshoot of 2 degrees gives
            // 10000, and torque is capped at 400000.
            float force = Mathf.Sign(distance) * distance * distance * 2500;
            // for ai car distance is negative force thus should be negative, AI car will hit force limit regardless of sign and limit it..
            force = Mathf.Sign(force) * Mathf.Min(Mathf.Abs(force), 400000f);
            _body.AddTorque(force);

            if (force > 1000f)
            {
                Debug.Log("Distance: " + distance + " Force: " + force);
            }
        }
	}
}
