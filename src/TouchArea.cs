/*
 * Base class for UI areas that take both touch and mouse input. Each frame it turns that input
 * into TouchBegan, TouchMoved, TouchEnded and TouchCanceled calls, with points local to this
 * RectTransform. Subclasses implement those callbacks and ScrollUpdate, which runs at the end of
 * every Update even while touch is disabled. Fingers report their fingerId, while the mouse
 * reports as id -1 and is read only while no finger is down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;


public abstract class TouchArea : MonoBehaviour
{

	[HideInInspector]
	public bool allowTouchFromAnywhere;

	public Camera uiCamera;

	[HideInInspector]
	public bool touchEnabled = true;

	private bool _mouseButtonDown;
	private HashSet<int> _touchesDown = new HashSet<int>();

	// Use this for initialization
	void Start()
	{

	}

	public abstract void ScrollUpdate();

	public abstract void TouchBegan(int id, Vector2 position);
	public abstract void TouchMoved(int id, Vector2 position);
	public abstract void TouchEnded(int id, Vector2 position);
	public abstract void TouchCanceled(int id);

	// Update is called once per frame
	void Update()
	{
		// If touch Disebled, we still need this for buttons like scrollbars
		if (!touchEnabled)
		{
			ScrollUpdate();
			return;
		}


		// True while a finger that began inside is still held, which keeps the mouse ignored for
		// this frame.
		bool wasTouch = _touchesDown.Count > 0;
		RectTransform area = GetComponent<RectTransform>();

		foreach (Touch touch in Input.touches)
		{
			Vector2 pos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(area, touch.position, uiCamera, out pos);

			if (touch.phase == TouchPhase.Began)
			{
				// Only the start of a touch is checked against the area. Moved, Ended and Canceled
				// are forwarded for any finger, even one that began outside, and Stationary
				// touches produce no call.
				if (!allowTouchFromAnywhere && !RectTransformUtility.RectangleContainsScreenPoint(area, touch.position, uiCamera))
					continue;


				TouchBegan(touch.fingerId, pos);
				// Only fingers that began inside are held; ending one that began outside changes
				// nothing.
				_touchesDown.Add(touch.fingerId);

				wasTouch = true;
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				TouchMoved(touch.fingerId, pos);
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				TouchEnded(touch.fingerId, pos);
				_touchesDown.Remove(touch.fingerId);
			}
			else if (touch.phase == TouchPhase.Canceled)
			{
				TouchCanceled(touch.fingerId);
				_touchesDown.Remove(touch.fingerId);
			}
		}

		// If there were any touches, dont pay attention to the mouse
		if (!wasTouch)
		{
			Vector2 pos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(area,
			                                                        new Vector2(Input.mousePosition.x, Input.mousePosition.y),
			                                                        uiCamera, out pos);

			if(Input.GetMouseButtonDown(0))
			{
				// A mouse press must land inside the area unless allowTouchFromAnywhere is set; a
				// release anywhere still ends it.
				if ((allowTouchFromAnywhere || RectTransformUtility.RectangleContainsScreenPoint(area, Input.mousePosition, uiCamera)))
				{
					TouchBegan(-1, pos);
					_mouseButtonDown = true;
				}
			}

			if (_mouseButtonDown)
			{
				// Fires every frame the button is held, including the press frame, whether or not
				// the mouse moved.
				TouchMoved(-1, pos);
			}

			if (Input.GetMouseButtonUp(0) && _mouseButtonDown)
			{
				TouchEnded(-1, pos);
				_mouseButtonDown = false;
			}
		}

		ScrollUpdate();


	}
}
