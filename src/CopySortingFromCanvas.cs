/*
 * Keeps this renderer on the ui sorting layer, one order above the canvas on canvasObject, and
 * checks each frame until that object has a Canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopySortingFromCanvas : MonoBehaviour {
	public GameObject canvasObject;

	private Canvas _canvas;
	private Renderer _renderer;

	// Use this for initialization
	private void Start() {
		_renderer = GetComponent<Renderer>();
		_renderer.sortingLayerName = "ui";
	}

	// Update is called once per frame
	private void Update() {
		if (_canvas != null) {
			_renderer.sortingOrder = _canvas.sortingOrder + 1;
		} else if (canvasObject.GetComponent<Canvas>()) {
			_canvas = canvasObject.GetComponent<Canvas>();
		}
	}
}
