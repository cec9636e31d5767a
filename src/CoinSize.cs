/*
 * Scales a UI rect between minSize and maxSize times its starting size. Each IncreaseSize call
 * adds sizeIncreasePerCoin, and every frame it shrinks by sizeDecreasePerSecond in unscaled time,
 * so it keeps shrinking while the game is paused.
 */
using UnityEngine;

public class CoinSize : MonoBehaviour {
	public float minSize = 1.0F;
	public float maxSize = 2.0F;
	public float sizeIncreasePerCoin = 0.1F;
	public float sizeDecreasePerSecond = 1.0F;

	private float _size = 1.0F;

	private RectTransform _transform;
	private Vector2 _origSize;

	// Use this for initialization
	private void Start() {
		_transform = GetComponent<RectTransform>();
		_size = minSize;
		_origSize = _transform.rect.size;
	}

	// Update is called once per frame
	private void Update() {
		_size -= sizeDecreasePerSecond * Time.unscaledDeltaTime;
		_size = Mathf.Clamp(_size, minSize, maxSize);
		_transform.sizeDelta = _origSize * _size;
	}

	public void IncreaseSize() {
		_size += sizeIncreasePerCoin;
	}
}
