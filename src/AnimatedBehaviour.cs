/*
 * At start, replaces the Animator's controller with redController when the object is mirrored
 * (negative local x scale).
 */
using UnityEngine;

public class AnimatedBehaviour : MonoBehaviour {

    public AnimatorOverrideController redController;

	// Use this for initialization
	void Start () {
        Vector3 theScale = transform.localScale;
        if (theScale.x < 0)
        {
            GetComponent<Animator>().runtimeAnimatorController = redController;
        }
	}
}
