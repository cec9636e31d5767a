/*
 * Clamped integer counter shown in numberLabel, with four child buttons whose click events other
 * scripts subscribe to by child name. Every write to Value clamps into minValue..maxValue and
 * refreshes the label; Up/DownButtonPressed step it by one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugToolsNumberSelector : MonoBehaviour {

    public int initialValue;
    public int minValue;
    public int maxValue;
    public Text numberLabel;
    public Text label;
    
    private int _value;

    public int Value {
        get {
            return _value;
        }
        set {
            // With bounds 0..5, setting 7 gives 5 and -1 gives 0; if minValue exceeds maxValue,
            // maxValue wins.
            _value = Mathf.Min(maxValue, Mathf.Max(value, minValue));
            UpdateNumber();
        }
    }

    /// <summary>
    /// Changing a bound does not re-clamp the stored value; only the next Value write does.
    /// </summary>
    public int MinValue {
        get {
            return minValue;
        }
        set {
            minValue = value;
        }
    }

    public string LabelText {
        get {
            return label.text;
        }
        set {
            label.text = value;
        }
    }

    public int MaxValue {
        get {
            return maxValue;
        }
        set {
            maxValue = value;
        }
    }

    public Button.ButtonClickedEvent UpOnClick {
        get {
            // Looked up by child name on every access; a missing child makes the GetComponent call
            // throw.
            return transform.FindChild("UpButton").GetComponent<Button>().onClick;
        }
    }

    public Button.ButtonClickedEvent DownOnClick {
        get {
            return transform.FindChild("DownButton").GetComponent<Button>().onClick;
        }
    }

    public Button.ButtonClickedEvent OpenAllOnClick {
        get {
            return transform.FindChild("openAllButton").GetComponent<Button>().onClick;
        }
    }

    public Button.ButtonClickedEvent CloseAllOnClick {
        get {
            return transform.FindChild("CloseAllButton").GetComponent<Button>().onClick;
        }
    }

    void Awake () {
        // Swaps reversed inspector bounds before clamping initialValue, so min 5, max 2 becomes
        // 2..5.
        int lowerBound = Mathf.Min(minValue, maxValue);
        maxValue = Mathf.Max(minValue, maxValue);
        minValue = lowerBound;
        Value = initialValue;
    }

	// Use this for initialization
	void Start () {
	
	}

    public void UpButtonPressed() {
        Value++;
    }

    public void DownButtonPressed() {
        Value--;
    }

    void UpdateNumber () {
        numberLabel.text = Value.ToString();
    }
}
