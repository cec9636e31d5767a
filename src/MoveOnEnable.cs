/*
 * Slides a UI element by moveVector over moveTime seconds, shaped by the curve, each time the
 * element is enabled. With moveOnlyOnce set, later enables snap it straight to the end position
 * instead of animating again.
 */
using UnityEngine;
using System.Collections;

public class MoveOnEnable : MonoBehaviour
{
	private Vector2 startPosition;
	public Vector2 moveVector;
	public float moveTime;
	public bool moveOnlyOnce = true;
	public AnimationCurve curve;
	private bool _movedAlready = false;

	void OnEnable()
	{
		if (!moveOnlyOnce || !_movedAlready)
		{
			StartCoroutine(Tick());
		}
		else
		{
			// startPosition was recorded by the first animated run, so this snaps to that start
			// plus moveVector.
			GetComponent<RectTransform>().localPosition = startPosition + moveVector;
		}

		_movedAlready = true;
	}

	private IEnumerator Tick()
	{
		RectTransform rt = GetComponent<RectTransform>();
		float timer = 0;
		startPosition = rt.localPosition;
		while (timer < moveTime)
		{
			timer += Time.deltaTime;
			if (timer > moveTime)
			{
				// The last step is clamped so progress ends at exactly curve(1). With moveTime 0
				// the loop never runs, and the element does not move.
				timer = moveTime;
			}
			float progress = curve.Evaluate(timer / moveTime);
			rt.localPosition = new Vector2(startPosition.x + moveVector.x*progress, startPosition.y + moveVector.y*progress);
			yield return null;
		}
	}
}
