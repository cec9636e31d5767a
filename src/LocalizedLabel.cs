/*
 * Keeps a UI Text showing the current language's text for a localization key, optionally formatted
 * with replace strings, and applies the manager's current font. The text is rendered again when
 * the key changes, when the label is enabled and when the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour
{
    public string localizationKey;
    private LocalizationManager _lman;
    private string[] localizationReplaceStrings;
    private Text _text;

    private void Start()
    {
        _lman = LocalizationManager.Instance;
        _text = GetComponent<Text>();
        SetText();
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a label shown again is brought up to the language here.
        LocalizationManager.LanguageChanged += SetText;
        SetText();
    }

    private void OnDisable()
    {
        LocalizationManager.LanguageChanged -= SetText;
    }

    public void SetKey(string key)
    {
        localizationKey = key;
        // Clears format arguments left over from an earlier keyed call.
        localizationReplaceStrings = null;
        SetText();
    }

    public void SetKey(string key, string[] localizationReplaceStrings )
    {
        localizationKey = key;
        this.localizationReplaceStrings = localizationReplaceStrings;
        SetText();
    }

    private void SetText()
    {
        // Nothing renders until Start has cached the manager and Text, so the first OnEnable call
        // does nothing and Start draws the first text.
        if (_lman == null) return;
        _text.font = _lman.GetCurrentFontFamily();
        if (localizationReplaceStrings != null) {
            _text.text = _lman.GetFormattedString(localizationKey, localizationReplaceStrings);
        } else {
            _text.text = _lman.GetString(localizationKey);
        }
    }
}
