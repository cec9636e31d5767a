/*
 * Fills a language dropdown with every LocalizationManager.Languages name, only in debug builds.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SetDropDown : MonoBehaviour {

	private Dropdown _drop;
	void Start(){
		if (!Debug.isDebugBuild) {
			return;
		}

		_drop = GetComponent<Dropdown> ();
		foreach (LocalizationManager.Languages lang in Enum.GetValues(typeof(LocalizationManager.Languages))) {
			_drop.options.Add(new Dropdown.OptionData(lang.ToString()));
		}
		_drop.onValueChanged.SetPersistentListenerState(0,UnityEngine.Events.UnityEventCallState.Off);
		// The option index is the enum's int value, so the listing order must match the numeric
		// values. The first persistent listener is switched off while setting the value, so this
		// does not trigger a language change.
		_drop.value = (int)LocalizationManager.Instance.GetCurrentLanguage();
		_drop.onValueChanged.SetPersistentListenerState(0,UnityEngine.Events.UnityEventCallState.RuntimeOnly);


	}
}
