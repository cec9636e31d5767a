/*
 * Extends the multi-image button by moving the mask's top edge along with its sprite swaps.
 * Pressed and highlighted set it to highlightOffsetY, and normal restores the value captured in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineButton : MultiImageButton
{
    public RectTransform mask;
	public float highlightOffsetY;
	public float defaultOffsetY;

	protected override void Awake()
	{
		base.Awake();
        
		// Any defaultOffsetY set beforehand is overwritten here by the mask's current top offset.
		defaultOffsetY = mask.offsetMax.y;
	}
    protected override void SpriteSwapped(SelectionState state)
    {
        base.SpriteSwapped(state);

        // This runs once per swapped image, so with several images the same offset is written
        // several times.
        switch (state)
        {
            case SelectionState.Pressed:
                {

					mask.offsetMax = new Vector2(mask.offsetMax.x, highlightOffsetY);
                    break;
                }
            case SelectionState.Highlighted:
                {
					mask.offsetMax = new Vector2(mask.offsetMax.x, highlightOffsetY);

                    break;
                }
            case SelectionState.Normal:
                {

					mask.offsetMax = new Vector2(mask.offsetMax.x, defaultOffsetY);
                    break;
                }

            case SelectionState.Disabled:
                {

                    break;
                }
        }
    }
}
