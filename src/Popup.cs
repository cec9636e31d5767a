using UnityEngine;

public class Popup : MonoBehaviour {
	public delegate void BtnDelegate();

	public GameObject button1Obj;
	public GameObject button2Obj;
	public GameObject imageObj;
	public GameObject image2Obj;

	/// <summary>
	/// buyAction is the first button's action and dismissAction the second's; a popup with
	/// hideAfterSeconds above zero hides itself after that time.
	/// </summary>
	public void Init(string title, string text, string button1Text, string button2Text, string button3Text, Sprite image, Vector2 imageScale,
		BtnDelegate buyAction = null, BtnDelegate dismissAction = null, float hideAfterSeconds = 0f) {
		throw new System.NotImplementedException("Menus");
	}

	public void Hide() {
		throw new System.NotImplementedException("Menus");
	}
}
