/*
 * Disables this object's HingeJoint2D when a part of a car hits it hard enough, using an energy
 * estimate scaled against the owning car's total mass.
 */
using UnityEngine;

public class BreakableJoint : MonoBehaviour
{

	public float breakingForce = 25000.0f;

    void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject target = collision.gameObject;

        // The other object's parent must be tagged Car; it also needs a Rigidbody2D, and this
        // object must sit under a CarBehavior.
        if (target.transform.parent != null && target.transform.parent.tag.Equals("Car"))
        {
            Rigidbody2D thisBody = GetComponent<Rigidbody2D>();
            Rigidbody2D otherBody = target.GetComponent<Rigidbody2D>();
            CarBehavior car = gameObject.GetComponentInParent<CarBehavior>();

            Vector2 relativeVelocity = otherBody.velocity - thisBody.velocity;
            // For example, relative speed 10 and combined mass 3 give 300; with breakingForce
            // 25000 and a car totalMass of 2, the hinge breaks only above 50000.
            float totalSpeedSq = relativeVelocity.magnitude * relativeVelocity.magnitude;
            float totalMass = otherBody.mass + thisBody.mass;
            float energy = totalSpeedSq * totalMass;

            if (energy > breakingForce * car.totalMass)
            {
                HingeJoint2D hinge = GetComponent<HingeJoint2D>();
                hinge.enabled = false;
            }
        }
    }
}
