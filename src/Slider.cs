/*
 * A slide-in bar with optional content text, description text and button. Init only stores values,
 * and OnEnable copies them into the UI and hooks the button, so Init must run before the bar's
 * GameObject is activated. OnDisable drops the delegate and every button listener, so each
 * activation needs a fresh Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Slider : MonoBehaviour {

    public delegate void BtnDelegate();

    private BtnDelegate btnDelegate;
    public GameObject contentTextObj;
    public GameObject descriptionTextObj;
    public GameObject buttonObj;

    private string content;
    private string description;

    void OnEnable()
    {
        if (contentTextObj != null)
        {
            contentTextObj.GetComponent<Text>().text = content;
        }
        if (descriptionTextObj != null)
        {
            descriptionTextObj.GetComponent<Text>().text = description;
        }
        // With a null delegate, as in Init's default, the button gets no listener at all.
        if (buttonObj != null && btnDelegate != null)
        {
            Button button = buttonObj.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                // Calls the field at click time, so a later setButtonDelegate before disable is
                // what runs.
                btnDelegate();
            });
        }
    }

    void OnDisable()
    {
        // Clearing here means a bar reactivated without a new Init shows its old texts but has a
        // dead button.
        btnDelegate = null;
        if (buttonObj != null)
        {
            buttonObj.GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }

    public void Init(string content = "", string description = "", BtnDelegate btnDelegate = null)
    {
        this.content = content;
        this.description = description;
        this.btnDelegate = btnDelegate;
    }

    /// <summary>
    /// Any listener is added only in OnEnable, so this takes effect only if called before the bar
    /// is next activated.
    /// </summary>
    public void setButtonDelegate(BtnDelegate btnDelegate)
    {
        this.btnDelegate = btnDelegate;
    }
}
