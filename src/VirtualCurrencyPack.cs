/*
 * Real money item that affects the player's balance
 * Brief: Represents your purchasable currency items
 * Public Methods: 
 *      1.  **VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
 *      string currencyId)** - 
 *          *  method used to initialize a new instance of VirtualCurrencyPack class.
 * Public members:
 *      1. **public string Name { get; set; }** - (string) gets and sets currency pack name.
 *      2. **public string Description { get; set; }** - (string) gets and sets currency pack description.
 *      3. **public string ItemId { get; set; }** - (string) gets and sets currency itemId from Unity cloud dashboard.
 *      4. **public int CurrencyAmount { get; set; }** - (int) gets and sets amount of currency payout.
 *      5. **public string CurrencyId { get; set; }** - (string) gets and sets currency virtual item Id from Unity 
 *      Cloud Dashboard.
**/
public class VirtualCurrencyPack
{
    /// <summary>
    /// A pack bought with real money. Buying it adds CurrencyAmount of the currency named by
    /// CurrencyId, which is expected to match a VirtualCurrency ItemId. ItemId names the pack
    /// itself, not the currency it pays out.
    /// </summary>
    public VirtualCurrencyPack(string name, string description, string itemId,
                            int currencyAmount, string currencyId)
    {
        Name = name;
        Description = description;
        ItemId = itemId;
        
        CurrencyAmount = currencyAmount;
        CurrencyId = currencyId;
        
      
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public string ItemId { get; set; }

    public int CurrencyAmount { get; set; }
    public string CurrencyId { get; set; }

}
