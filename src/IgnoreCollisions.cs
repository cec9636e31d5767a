/*
 * At Awake, turns off physics contacts between this object's collider and the collider of each
 * listed object, skipping null entries and warning where a collider is missing.
 */
using UnityEngine;

public class IgnoreCollisions : MonoBehaviour {

    public GameObject[] ignoreCollisionObjects;

    // Use this for initialization
    void Awake () {

        Collider2D myCollider = transform.GetComponent<Collider2D>();

        if (myCollider == null)
        {
            Debug.LogWarning("null collider");
            return;
        }

        for (int i = 0; i < ignoreCollisionObjects.Length; i++)
        {
            if (ignoreCollisionObjects[i] != null)
            {
                Collider2D otherCollider = ignoreCollisionObjects[i].GetComponent<Collider2D>();

                if (otherCollider == null)
                {
                    Debug.LogWarning("null collider");
                    continue;
                }

                // The pair stays ignored until something calls IgnoreCollision with false for it.
                Physics2D.IgnoreCollision(myCollider, otherCollider);
            }
        }
    }
}
