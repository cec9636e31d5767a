using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShowCoinUpdate : MonoBehaviour {
	public float minSize = 1;
	public float maxSize = 2;

	public float secondsToScaleSize = 2;
	public float secondsToFade = 1;

	public float startFadingAtSize = 1.5f;

	private Text _text;
	private CircleOutline _circleOutline;
	private Color _color;
	private Color _outlineColor;

	// Use this for initialization
	private void Awake() {
		_text = GetComponent<Text>();
		_circleOutline = GetComponent<CircleOutline>();
		_color = _text.color;
		_outlineColor = _circleOutline.effectColor;
	}

	/// <summary>
	/// Zero shows nothing; a negative amount already carries its own minus sign.
	/// </summary>
	public void Show(int amount = 0) {
		if (amount == 0) {
			return;
		}
		if (amount > 0) {
			_text.text = "+" + amount;
		} else {
			_text.text = "" + amount;
		}
		// Stopping by name first restarts the animation instead of running two at once.
		StopCoroutine("ShowCounter");
		StartCoroutine("ShowCounter");
	}

	/// <summary>
	/// Leaves the text at minimum size and fully transparent.
	/// </summary>
	public void Reset() {
		StopCoroutine("ShowCounter");
		Vector3 minSizeVec3 = new Vector3(minSize, minSize, minSize);
		_text.rectTransform.localScale = minSizeVec3;
		_color.a = 0.0f;
		_outlineColor.a = 0.0f;
		_text.color = _color;
		_circleOutline.effectColor = _outlineColor; //also the color for the outline must be set after the initial set


	}

	private IEnumerator ShowCounter() {

		float scaleRange = maxSize - minSize;
		_color = _text.color;
		_outlineColor = _circleOutline.effectColor;

		_color.a = 1.0f;
		_outlineColor.a = 1.0f;

		_text.color = _color;
		_circleOutline.effectColor = _outlineColor; //also the color for the outline must be set after the initial set
		Vector3 scale = _text.transform.localScale;
		float size = scale.x;

		Vector3 newScale = new Vector3(minSize, minSize, minSize);
		_text.rectTransform.localScale = newScale;
		size = minSize;
		while (size < maxSize) {
			// Grows at (maxSize - minSize) / secondsToScaleSize per second; with defaults 1 to 2
			// in 2 s, so 0.5 per second.
			size += Time.deltaTime * (scaleRange / secondsToScaleSize);
			newScale.x = newScale.y = newScale.z = size;
			_text.rectTransform.localScale = newScale;

			// Fading starts at 1.5, halfway through; alpha drops 1 per second with defaults, so
			// about 0.5 remains when scaling stops and the final alpha is forced to 0.
			if (size > startFadingAtSize) {
				_color = _text.color;
				_outlineColor = _circleOutline.effectColor;
				_color.a -= Time.deltaTime * (scaleRange / secondsToFade);
				_outlineColor.a -= Time.deltaTime * (scaleRange / secondsToFade);
				_text.color = _color;
				_circleOutline.effectColor = _outlineColor; //also the color for the outline must be set after the initial set
			}

			yield return null;
		}

		newScale.x = newScale.y = newScale.z = maxSize;
		_text.rectTransform.localScale = newScale;

		_color.a = 0.0f;
		_outlineColor.a = 0.0f;
		_text.color = _color;
		_circleOutline.effectColor = _outlineColor; //also the color for the outline must be set after the initial set
	}
}
