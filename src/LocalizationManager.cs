using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the strings of the current language, read from Resources/Localization/&lt;Language&gt;, one
/// "key=value" a line ("\n" in a value is a line break).
/// </summary>
public class LocalizationManager : SingletonBase<LocalizationManager> {
	public enum Languages {
		English,
		German,
		French,
		Spanish,
		Italian,
		Portuguese,
		Russian,
		Turkish,
		Japanese,
		Korean,
		ChineseSimplified,
		ChineseTraditional,
		None
	}

	public static event Action LanguageChanged;

	private Languages _currentLanguage = Languages.None;
	private Dictionary<string, string> _strings = new Dictionary<string, string>();

	protected override void OnAwake() {
		base.OnAwake();
		// The device language is used when the game has it, otherwise English.
		string systemLanguage = Application.systemLanguage.ToString();
		if (Enum.IsDefined(typeof(Languages), systemLanguage)) {
			LoadLanguage(systemLanguage);
		} else {
			LoadLanguage(Languages.English.ToString());
		}
	}

	public void LoadLanguage(string languageName) {
		Languages language = (Languages)Enum.Parse(typeof(Languages), languageName);
		_currentLanguage = language;
		_strings = new Dictionary<string, string>();

		// None has no table, so every key shows as missing.
		TextAsset table = Resources.Load<TextAsset>("Localization/" + language);
		if (table != null) {
			foreach (string line in table.text.Split('\n')) {
				string entry = line.TrimEnd('\r');
				int separator = entry.IndexOf('=');
				if (separator <= 0 || entry.StartsWith("#")) {
					continue;
				}
				_strings[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1).Replace("\\n", "\n");
			}
		}

		if (LanguageChanged != null) {
			LanguageChanged();
		}
	}

	/// <summary>
	/// The language at this index of Languages, as the language dropdown lists them.
	/// </summary>
	public void LoadLanguage(int languageIndex) {
		LoadLanguage(((Languages)languageIndex).ToString());
	}

	public Languages GetCurrentLanguage() {
		return _currentLanguage;
	}

	public Font GetCurrentFontFamily() {
		return Resources.Load<Font>("Fonts/" + _currentLanguage);
	}

	/// <summary>
	/// A key without a translation shows as the key in brackets, e.g. "[music]".
	/// </summary>
	public string GetString(string name) {
		string value;
		if (name != null && _strings.TryGetValue(name, out value)) {
			return value;
		}
		return "[" + name + "]";
	}

	/// <summary>
	/// Fills the {0}, {1}... placeholders of the translated text.
	/// </summary>
	public string GetFormattedString(string localizationKey, params string[] formatString) {
		return string.Format(GetString(localizationKey), formatString);
	}

	public string GetStringAndReplaceOccurences(string name, string oldValue, string newValue) {
		return GetString(name).Replace(oldValue, newValue);
	}
}
