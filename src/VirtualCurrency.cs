/*
 * Virtual currency
 * Brief: Represents your currency for in-app economy
 * Public Methods: 
 *      1.  **VirtualCurrency(string name, string description, string itemId)** - method used to initialize a new 
 *      instance of VirtualCurrency class.
 * Public members:
 *      1. **public string Name { get; set; }** - (string) gets and sets currency name.
 *      2. **public string Description { get; set; }** - (string) gets and sets currency description.
 *      3. **public string ItemId { get; set; }** - (string) gets and sets currency itemId from Unity cloud 
 *      dashboard.
 **/
public class VirtualCurrency
{
    /// <summary>
    /// Plain data item for an in-game currency. ItemId is the key that links it to the item in the
    /// Unity cloud dashboard.
    /// </summary>
    public VirtualCurrency(string name, string description, string itemId)
    {
        Name = name;
        Description = description;
        ItemId = itemId;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public string ItemId { get; set; }
}
