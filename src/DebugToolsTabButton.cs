/*
 * Tab header button that asks the parent tab controller to show its tab on click, and dims its
 * Image while inactive.
 */
using QuameLio;
using UnityEngine;
using UnityEngine.UI;

public class DebugToolsTabButton : MonoBehaviour {

    public DebugToolsTabID id;
    private Image _buttonImage;
    private Color _inactiveButtonColor;
    private Color _activeButtonColor;

    void Awake() {
        _buttonImage = GetComponent<Image>();
        _activeButtonColor = _buttonImage.color;
        // Scales all channels by 0.6, then restores alpha: (1, 0.5, 0, 1) becomes (0.6, 0.3, 0,
        // 1).
        _inactiveButtonColor = _activeButtonColor * 0.6f;
        _inactiveButtonColor.a = 1f;
    }

	// Use this for initialization
	void Start () {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(() => { OnTabButtonClick(); });
	}
	
    public void OnTabButtonClick() {
        DebugToolsTabViewController debugToolsViewController = GetComponentInParent<DebugToolsTabViewController>();
        
        // Without a controller among the parents, the click does nothing.
        if(debugToolsViewController != null) {
            debugToolsViewController.ChangeTab(id);
        }
    }

    public void SetTabButtonActive(bool active) {
        _buttonImage.color = active ? _activeButtonColor : _inactiveButtonColor;
    }
}
