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

    // The thumbnail's and background's own colors, kept at the first InitInventoryPageSlot so
    // dimming always starts from them.
    private Color _thumbColor;
    private Color _backgroundColor;

    /// <summary>
    /// Collect the slot's images and buttons and hook every button up to the slot click.
    /// </summary>
    public void InitInventoryPageSlot() {
        if (_slotImages == null)
        {
            _thumbColor = thumbImage.color;
            _backgroundColor = slotBackground.color;
        }
        _slotImages = GetComponentsInChildren<Image>();
        _buttons = GetComponentsInChildren<Button>();
        for (int i = 0; i < _buttons.Length; i++)
        {
            // Removed first, so calling this again does not make a click fire twice.
            _buttons[i].onClick.RemoveListener(OnSlotButtonClick);
            _buttons[i].onClick.AddListener(OnSlotButtonClick);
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
        thumbImage.gameObject.SetActive(true);
        slotBackground.color = _backgroundColor;
        thumbImage.sprite = GameManager.Instance.resourceManager.GetItemThumb(_info.itemType, _info.id);
        
        switch (_info.rarity)
        {
            case Rarity.Common:
                // common items have no frame.
                rarityFrame.gameObject.SetActive(false);
                break;
            default:
                rarityFrame.gameObject.SetActive(true);
                break;

        }
        
        // If owner already owns item
        if (GameManager.Instance.PlayerData.HasItem(_info.itemType, _info.id))
        {
            priceButton.gameObject.SetActive(false);
            infoButton.gameObject.SetActive(true);
            thumbImage.color = _thumbColor;

            infoButton.onClick.RemoveListener(OnInfoButtonClick);
            infoButton.onClick.AddListener(OnInfoButtonClick);
        }
        // If player does not own content.
        else
        {
            // dim the color, 
            thumbImage.color = new Color(_thumbColor.r * _dim, _thumbColor.g * _dim, _thumbColor.b * _dim, 1);


            // Disable the info button.
            infoButton.gameObject.SetActive(false);
            priceButton.gameObject.SetActive(true);

            // Rarities without a price show -1 here.
            priceButton.GetComponentInChildren<Text>().text = RewardValues.GetRarityBoltPrice(_info.rarity).ToString();

            priceButton.onClick.RemoveListener(OnPriceButtonClick);
            priceButton.onClick.AddListener(OnPriceButtonClick);
        }
    }

    #region Button Actions

    /// <summary>
    /// Action for info button click.
    /// </summary>
    private void OnInfoButtonClick()
    {
        PopupManager.Instance.ShowPopup(true, Utils.Popups.ContentItemInfo);
    }

    /// <summary>
    /// Action for price button click. Shows the item info popup.
    /// </summary>
    private void OnPriceButtonClick()
    {
        PopupManager.Instance.ShowPopup(true, Utils.Popups.ContentItemInfo);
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

        slotBackground.color = new Color(_backgroundColor.r * _dim, _backgroundColor.g * _dim, _backgroundColor.b * _dim, _backgroundColor.a);
    }

    /// <summary>
    /// Click event when user clicks on the slot.
    /// </summary>
    public void OnSlotButtonClick()
    {
        Debug.Log("button clicked");
    }
}
