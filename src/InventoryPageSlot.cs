using SharedStructures;
using UnityEngine;
using UnityEngine.UI;
using Serializer;

public class InventoryPageSlot : MonoBehaviour {

    private bool _hasContent = false;

    public bool HasContent
    {
        get { return _hasContent; }
        private set { _hasContent = value;}
    }

    [Header("Item info")]
    public Text itemName;
    public Image thumbImage;
    public Image slotBackground;

    [Header("Slot Components")]
    public Image rarityFrame;
    public Button priceButton;
    public Button infoButton;

    private ContentInfo _info;

    private Image[] _slotImages;
    private Button[] _buttons;

    public ContentInfo Info
    {
        get { return _info; }
        set { _info = value; }
    }

    // Slots are covered by this amount if you don't own the item.
    private float _dim = .4f;

    /// <summary>
    /// Collect the slot's images and buttons and hook every button up to the slot click.
    /// </summary>
    public void InitInventoryPageSlot() {
        _slotImages = GetComponentsInChildren<Image>();
        _buttons = GetComponentsInChildren<Button>();
        for (int i = 0; i < _buttons.Length; i++)
        {
            // Each call adds another listener, so calling this twice makes a click fire twice.
            _buttons[i].onClick.AddListener(delegate { OnSlotButtonClick(); });
        }
    }


    public void PopulateSlot(ContentInfo info)
    {
        if (info != null)
        {
            // _info is only replaced for non-null info; a null disables the slot but keeps the
            // previous _info.
            _info = info;
            UpdateSlotInfo();
        }
        else
        {
            DisableSlot();
        }
    }

    /// <summary>
    /// Fill the slot with the thumbnail, rarity frame and buttons of _info.
    /// </summary>
    private void UpdateSlotInfo()
    {

        thumbImage.sprite = GameManager.Instance.resourceManager.GetItemThumb(_info.itemType, _info.id);
        
        switch (_info.rarity)
        {
            case Rarity.Common:
                // common items have no frame.
                rarityFrame.gameObject.SetActive(false);
                break;
            default:
                // rarityFrame default, do nothing
                break;

        }
        
        // If owner already owns item
        if (GameManager.Instance.PlayerData.HasItem(_info.itemType, _info.id))
        {
            priceButton.gameObject.SetActive(false);

            // Listeners added here pile up when the same slot is populated more than once.
            infoButton.onClick.AddListener(delegate { OnInfoButtonClick(); });
        }
        // If player does not own content.
        else
        {
            // dim the color, 
            thumbImage.color = new Color(thumbImage.color.r * _dim, thumbImage.color.g * _dim, thumbImage.color.b * _dim, 1);


            // Disable the info button.
            infoButton.gameObject.SetActive(false);

            // Rarities without a price show -1 here.
            priceButton.GetComponentInChildren<Text>().text = RewardValues.GetRarityBoltPrice(_info.rarity).ToString();

            priceButton.onClick.AddListener(delegate { OnPriceButtonClick(); });
        }
    }

    #region Button Actions

    /// <summary>
    /// Action for info button click.
    /// </summary>
    private void OnInfoButtonClick()
    {
        SingletonBase<PopupManager>.Instance.ShowPopup(true, Utils.Popups.ContentItemInfo);
    }

    /// <summary>
    /// Action for price button click. Shows the item info popup.
    /// </summary>
    private void OnPriceButtonClick()
    {
        SingletonBase<PopupManager>.Instance.ShowPopup(true, Utils.Popups.ContentItemInfo);
    }

    #endregion

    /// <summary>
    /// Disable the slot.
    /// </summary>
    private void DisableSlot()
    {
        thumbImage.gameObject.SetActive(false);
        rarityFrame.gameObject.SetActive(false);
        priceButton.gameObject.SetActive(false);
        infoButton.gameObject.SetActive(false);

        // Multiplies the alpha as well, so repeated calls keep darkening the slot.
        slotBackground.color *= _dim;
    }

    /// <summary>
    /// Click event when user clicks on the slot.
    /// </summary>
    public void OnSlotButtonClick()
    {
        Debug.Log("button clicked");
    }
}
