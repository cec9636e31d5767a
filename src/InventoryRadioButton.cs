/*
 * A radio button that also scrolls its inventory view to its own id when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryRadioButton : SimpleIconRadioButton 
{
	public inventoryScrollView scrollView;
    public override void OnRadioButtonClick ()
    {
        base.OnRadioButtonClick();
        scrollView.ScrollTo(_id);
    }
}
