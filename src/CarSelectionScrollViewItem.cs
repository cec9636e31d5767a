using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card of the car, helmet or arena scroll views.
/// </summary>
public class CarSelectionScrollViewItem : MonoBehaviour {
	const float SPRITE_DURATION = 0.5f;

	public GameObject imageObj;
	public GameObject nameObj;
	public GameObject infobuttonObj;
	public GameObject trophyImage;
	public GameObject trophyLabel;

	public int objectId;
	public bool isLocked;

	private Sprite[] _sprites;
	private bool _animateSprites;
	private float _spriteTime;

	/// <summary>
	/// hasButton shows the info button of a locked item; several sprites are shown in turn.
	/// </summary>
	public void CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, bool animateSprites, bool isLocked, Utils.ItemType itemType, bool isBlue) {
		this.isLocked = isLocked;
		_sprites = sprites;
		_animateSprites = animateSprites;

		nameObj.GetComponent<Text>().text = name;
		// A locked item hides its name and shows its picture dark, until it is unlocked.
		nameObj.SetActive(!isLocked);
		infobuttonObj.SetActive(hasButton);
		imageObj.GetComponent<Image>().sprite = sprites[0];
		imageObj.GetComponent<Image>().color = isLocked ? Color.black : Color.white;
	}

	void Update() {
		if (_animateSprites) {
			_spriteTime += Time.unscaledDeltaTime;
			imageObj.GetComponent<Image>().sprite = _sprites[(int)(_spriteTime / SPRITE_DURATION) % _sprites.Length];
		}
	}
}
