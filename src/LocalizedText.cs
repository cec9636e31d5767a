/*
 * A UI Text that takes LocalizationManager's current font family when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : Text 
{

    protected override void Start()
    {
        base.Start();

        font = LocalizationManager.Instance.GetCurrentFontFamily();
    }
}
