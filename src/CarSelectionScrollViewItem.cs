using UnityEngine;

/// <summary>
/// One card of the car, helmet or arena scroll views.
/// </summary>
public class CarSelectionScrollViewItem : MonoBehaviour {
	public GameObject imageObj;
	public GameObject nameObj;
	public GameObject infobuttonObj;
	public GameObject trophyImage;
	public GameObject trophyLabel;

	public int objectId;
	public bool isLocked;

	/// <summary>
	/// hasButton shows the info button of a locked item; several sprites are shown in turn.
	/// </summary>
	public void CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, bool animateSprites, bool isLocked, Utils.ItemType itemType, bool isBlue) {
		throw new System.NotImplementedException("Choosing a match");
	}
}
