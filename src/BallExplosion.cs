/*
 * Detonates the object: it spawns an explosion effect at its position, plays a sound and bumps an
 * exploded-mines counter. It then gives each Rigidbody2D inside explosionRadius one impulse
 * pointing away from the centre and tilted upward, weaker with distance, and may break the joint
 * of a tyre that was close.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallExplosion : MonoBehaviour
{
    public GameObject explosionPrefab;

    public float explosionForce;
    public float explosionRadius;

    public void Explode()
    {
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        AudioManager.Instance.FXPlayOneShot("BallExplo");
        GameManager.Instance.EveryplayManager.metadata.minesExploded++;

        Vector3 transformPosition = transform.position;
        Collider2D[] cols = Physics2D.OverlapCircleAll(transformPosition, explosionRadius);
        // A body with several colliders is pushed once.
        HashSet<Rigidbody2D> pushed = new HashSet<Rigidbody2D>();
        foreach(var col in cols)
        {
            Rigidbody2D rb = col.GetComponent<Rigidbody2D>();
            if (rb == null || !pushed.Add(rb))
            {
                continue;
            }
            Vector2 explosionVector = rb.position - new Vector2(transform.position.x, transform.position.y);
            float dist = explosionVector.magnitude;
            // Adding 40 to y tilts the push upward, and rescaling by dist keeps the length
            // unchanged: an offset of (30,0) becomes (18,24), still 30 long.
            explosionVector = new Vector2(explosionVector.x, explosionVector.y + 40);
            explosionVector = explosionVector.normalized * dist;
            float distance = explosionVector.magnitude;

            // Anything nearer than 50 counts as 20, which caps the divisor, so a body at the exact
            // centre never divides by zero.
            if (distance < 50f) { distance = 20f; }

            float explosionF = explosionForce * rb.mass / ((Time.fixedDeltaTime * 2) / Utils.GlobalConstants.FixedDeltaTime);
            float finalForce = explosionF / distance;
            Vector2 finalVector = explosionVector.normalized * finalForce;

            rb.AddForce(finalVector, ForceMode2D.Impulse);
            if (rb.name.StartsWith("Tyre"))
            {
                // One chance in ten, and only for tyres that were within 50 before the clamp.
                if (Random.Range(0, 10) == 0 && distance < 50)
                {
                    TyreBehaviour tyre = rb.GetComponent<TyreBehaviour>();
                    if (tyre != null)
                        tyre.BreakJoint();
                }
            }
        }
        Debug.Log("Ball Exploded");
    }
}
