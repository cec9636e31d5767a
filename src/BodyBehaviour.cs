using UnityEngine;

public class BodyBehaviour : MonoBehaviour
{    
    private GameObject parentGameobject;
    /// <summary>
    /// Holds a layer index, not a bit mask, so it is compared against gameObject.layer directly.
    /// </summary>
    private int waterLayerMask;

    void Awake()
    {
        waterLayerMask = LayerMask.NameToLayer("Water");
        parentGameobject = transform.parent.gameObject;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == waterLayerMask)
        {
            // SendMessage requires the parent to have a receiver unless DontRequireReceiver is
            // passed.
            parentGameobject.SendMessage("BodyEnteredWater");
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == waterLayerMask)
        {
            parentGameobject.SendMessage("BodyExitedWater");
        }
    }
}
