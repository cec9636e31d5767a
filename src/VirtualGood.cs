/*
 * Virtual good
 * Brief: Represents your purchasable virtual items
 * Public Methods: 
 *      1.  **VirtualGood(string name, string description, string itemId)** - method used to initialize a new 
 *      instance of VirtualGood class.
 * Public members:
 *      1. **public string Name { get; set; }** - (string) gets and sets virtual good's name.
 *      2. **public string Description { get; set; }** - (string) gets and sets virtual good's description.
 *      3. **public string ItemId { get; set; }** - (string) gets and sets virtual good's virtual item Id from Unity 
 *      Cloud Dashboard.
**/
public class VirtualGood
{
    /// <summary>
    /// Plain data item for a purchasable good, linked to the Unity cloud dashboard by ItemId.
    /// </summary>
    public VirtualGood(string name, string description, string itemId)
    {
        Name = name;
        Description = description;
        ItemId = itemId;
        
      
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public string ItemId { get; set; }

}
