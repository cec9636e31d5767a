/*
 * Shows or hides a panel by alternating Show and Hide animator triggers, playing a cog wheel sound
 * on each toggle.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MenuSlider : MonoBehaviour
{
    private Animator myAnimator;
    /// <summary>
    /// Starts false, so the first Toggle fires Show; it tracks Toggle calls only, not the
    /// animator's actual state.
    /// </summary>
    private bool visible;

    void OnEnable ()
    {
        myAnimator = GetComponent<Animator>();
    }

    public void Toggle()
    {
        if (visible)
        {
            myAnimator.SetTrigger("Hide");
            visible = false;
        }
        else
        {
            myAnimator.SetTrigger("Show");
            visible = true;
        }

        AudioManager.Instance.FXPlayOneShot("CogWheel", true);
    }
} 
