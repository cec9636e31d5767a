/*
 * A button that, on each selection-state change, also swaps sprites on extra images and moves
 * extra objects to per-state anchored positions, then runs the base transition. SpriteSwapped is a
 * hook called with the state that was applied to an image, for subclasses to override.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : SoundButton
{
	[Serializable]
	public class SwappableImage
	{
		public Image image;
		public Sprite normalSprite;
		public Sprite disabledSprite;
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
	}
    public SwappableImage[] otherImagesToSwap;
    [Serializable]
    public class OffsettableObject
    {
        public GameObject obj;
        public Vector2 normalPos;
        public Vector2 pressedPos;
        public Vector2 highlightedPos;
    }
    public OffsettableObject[] objectsToOffset;

    protected override void Awake()
    {
        base.Awake();

    }

    protected override void DoStateTransition(SelectionState state, bool instant)
	{
		// An image with no sprite for the state keeps its current sprite. Highlighted falls back
		// to the normal sprite and then reports Normal. Disabled changes nothing.
		foreach (var swappableImage in otherImagesToSwap)
		{
			if (swappableImage.image == null)
			{
				continue;
			}

			switch (state)
			{
				case SelectionState.Pressed:
				{
					if (swappableImage.pressedSprite != null)
					{
						swappableImage.image.sprite = swappableImage.pressedSprite;
						// The hook runs once per image swapped, so with three images it fires
						// three times in one transition.
						SpriteSwapped(SelectionState.Pressed);
					}
					break;
				}
				case SelectionState.Highlighted:
				{
					if (swappableImage.highlightedSprite != null)
					{
						swappableImage.image.sprite = swappableImage.highlightedSprite;
						SpriteSwapped(SelectionState.Highlighted);
					}
					else if (swappableImage.normalSprite != null)
					{
						swappableImage.image.sprite = swappableImage.normalSprite;
						SpriteSwapped(SelectionState.Normal);
					}
					break;
				}
                case SelectionState.Normal:
				{
					if (swappableImage.normalSprite != null)
					{
						swappableImage.image.sprite = swappableImage.normalSprite;
						SpriteSwapped(SelectionState.Normal);
					}
					break;
				}

                case SelectionState.Disabled:
				{

					break;
				}
			}
		}
        // Each object needs a RectTransform. In the Disabled state its position is left unchanged.
        foreach (var offsettableObject in objectsToOffset)
        {
            if (offsettableObject.obj == null)
            {
                continue;
            }

            switch (state)
            {
                case SelectionState.Pressed:
                    {
                        offsettableObject.obj.GetComponent<RectTransform>().anchoredPosition = offsettableObject.pressedPos;

                        break;
                    }
                case SelectionState.Highlighted:
                    {
                        offsettableObject.obj.GetComponent<RectTransform>().anchoredPosition = offsettableObject.highlightedPos;

                        break;
                    }
                case SelectionState.Normal:
                    {
                        offsettableObject.obj.GetComponent<RectTransform>().anchoredPosition = offsettableObject.normalPos;

                        break;
                    }

                case SelectionState.Disabled:
                    {

                        break;
                    }
            }
        }

		// The base transition runs after the extra images and objects have been updated.
		base.DoStateTransition(state, instant);
	}

	protected virtual void SpriteSwapped(SelectionState state)
	{

	}
}
