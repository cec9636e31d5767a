/*
 * Makes its Button add or remove all content items of itemType through the parent
 * DebugToolsBehaviour, as chosen by the serialized _buttonAction.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugToolsSelectContentButton : MonoBehaviour {
    public QuameLio.DebugToolsContentItemType itemType;
    enum ButtonAction {
        Select,
        Deselect
    }

    [SerializeField]
    private ButtonAction _buttonAction;

	// Use this for initialization
	void Start () {
        Button myButton = GetComponent<Button>();
        DebugToolsBehaviour debugTools = GetComponentInParent<DebugToolsBehaviour>();

        // Any action other than Deselect wires the add-all call.
        if(_buttonAction == ButtonAction.Deselect) {
            myButton.onClick.AddListener( delegate { debugTools.RemoveAllContentItems(itemType); });
        } else {
            myButton.onClick.AddListener( delegate { debugTools.AddAllContentItems(itemType); });
        }
	}
}
