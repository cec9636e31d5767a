/*
 * Reports water contact from this body's trigger to the parent object by sending BodyEnteredWater
 * or BodyExitedWater when any collider on the Water layer is entered or left.
 */
using UnityEngine;

public class BodyBehaviour : MonoBehaviour
{    
    private GameObject parentGameobject;
    private int waterLayer;

    void Awake()
    {
        waterLayer = LayerMask.NameToLayer("Water");
        // Requires a parent transform; on a root object this line throws.
        parentGameobject = transform.parent.gameObject;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == waterLayer)
        {
            parentGameobject.SendMessage("BodyEnteredWater");
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == waterLayer)
        {
            parentGameobject.SendMessage("BodyExitedWater");
        }
    }
}
