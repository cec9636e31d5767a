/*
 * A button behaviour that, on Transition, asks the nearest IMenuScreen on itself or its parents to
 * go back or to open targetMenu.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {

    public bool isBackButton;
    public Utils.Menus targetMenu;

    protected IMenuScreen parentScreen;

    void Start ()
    {
        parentScreen = GetComponentInParent<IMenuScreen>();
        if (parentScreen == null)
        {
            Debug.LogError("IMenuScreen was not found. One of the MenuButton parents needs to have an IMenuScreen component");
        }
    }

    public virtual void Transition ()
    {
        // For back buttons, targetMenu is ignored.
        if (isBackButton)
        {
            parentScreen.TransitionToPreviousScreen();
        }
        else
        {
            parentScreen.TransitionToNextScreen(targetMenu);
        }
    } 
}
