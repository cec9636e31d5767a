/*
 * Makes each click of this object's Button call ApplyChanges on the DebugToolsBehaviour found
 * among its parents at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof(Button) )]
public class DebugToolsApplyButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		DebugToolsBehaviour debugTools = GetComponentInParent<DebugToolsBehaviour>();

		GetComponent<Button>().onClick.AddListener( delegate { debugTools.ApplyChanges(); } );
	}
	
}
