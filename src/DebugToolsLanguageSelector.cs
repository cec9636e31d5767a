/*
 * Fills a debug menu with one cloned button per LocalizationManager.Languages name, sorted
 * alphabetically with None last; a click loads that language and reloads the debug content tabs.
 * The template is destroyed once all the clones exist.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;
using System;
using UnityEngine.Events;

public class DebugToolsLanguageSelector : MonoBehaviour {
	public GameObject buttonTemplate;

	// Use this for initialization
	void Start () {
		string[] names = Enum.GetNames(typeof( LocalizationManager.Languages));
		Array.Sort(names, CompareLanguage);

		foreach (string name in names) {
			string originalLanguage =  name;
			string buttonText = name;
			if (buttonText.StartsWith("Chinese")) {
				var prefix = buttonText.Substring(0, "Chinese".Length);
				// For the label, the Chinese prefix moves behind the variant, so a name such as
				// ChineseSimplified reads Simplified Chinese; the click handler still uses the
				// unchanged originalLanguage.
				var variant = buttonText.Substring("Chinese".Length, buttonText.Length - prefix.Length );
				buttonText = variant + " " + prefix;
			}

			// now create a button for each and assign an event handler. Those don't have to exist in Unity
			GameObject langButton = Instantiate(buttonTemplate);
			langButton.transform.SetParent(gameObject.transform, false);
			langButton.GetComponentInChildren<Text>().text = buttonText;
			langButton.GetComponent<Button>().onClick.AddListener(delegate() {
				LocalizationManager.Instance.LoadLanguage(originalLanguage);
				DebugToolsBehaviour.Instance.ReloadContentTabs();
			});
		}

		Destroy(buttonTemplate);
	}

	private static int CompareLanguage(string s1, string s2) {
		if (s1.Equals("None")) {
			return 1;
		}
		if (s2.Equals("None")) {
			return -1;
		}
		return string.Compare(s1,s2);

	}
}
