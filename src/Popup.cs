using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour {
	public delegate void BtnDelegate();

	// Each popup prefab holds only the labels its layout shows; the others stay null.
	public Text titleLabel;
	public Text textLabel;
	public Text text1Label;
	public Text text2Label;
	public Text text3Label;

	public GameObject button1Obj;
	public GameObject button2Obj;
	public GameObject imageObj;
	public GameObject image2Obj;

	private BtnDelegate _buyAction;
	private BtnDelegate _dismissAction;
	private float _hideAfterSeconds;

	void Awake() {
		if (button1Obj != null) {
			button1Obj.GetComponent<Button>().onClick.AddListener(Button1Clicked);
		}
		if (button2Obj != null) {
			button2Obj.GetComponent<Button>().onClick.AddListener(Button2Clicked);
		}
	}

	void OnEnable() {
		if (_hideAfterSeconds > 0f) {
			Invoke("Hide", _hideAfterSeconds);
		}
	}

	/// <summary>
	/// buyAction is the first button's action and dismissAction the second's; the second button
	/// shows only with an action, and the first without one closes the popup. An empty text keeps
	/// the prefab's own. A popup with hideAfterSeconds above zero hides itself that long after it
	/// shows.
	/// </summary>
	public void Init(string title, string text, string text1, string text2, string text3, Sprite image, Vector2 imageScale,
		BtnDelegate buyAction = null, BtnDelegate dismissAction = null, float hideAfterSeconds = 0f) {
		SetLabel(titleLabel, title);
		SetLabel(textLabel, text);
		SetLabel(text1Label, text1);
		SetLabel(text2Label, text2);
		SetLabel(text3Label, text3);

		if (image != null) {
			imageObj.GetComponent<Image>().sprite = image;
		}
		// A zero scale keeps the prefab's own.
		if (imageScale != Vector2.zero) {
			imageObj.transform.localScale = new Vector3(imageScale.x, imageScale.y, 1f);
		}

		_buyAction = buyAction;
		_dismissAction = dismissAction;
		_hideAfterSeconds = hideAfterSeconds;
		if (button2Obj != null) {
			button2Obj.SetActive(dismissAction != null);
		}
	}

	public void Hide() {
		CancelInvoke("Hide");
		GetComponentInParent<MenuHandler>().PopupDismissed(this);
	}

	private void SetLabel(Text label, string value) {
		if (label != null && !string.IsNullOrEmpty(value)) {
			label.text = value;
		}
	}

	private void Button1Clicked() {
		if (_buyAction != null) {
			_buyAction();
		} else {
			Hide();
		}
	}

	private void Button2Clicked() {
		_dismissAction();
	}
}
