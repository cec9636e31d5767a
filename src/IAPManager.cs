/// <summary>
/// The game's side of the billing store.
/// </summary>
public class IAPManager
{
    public class MarketItemInfo
    {
        public string itemID;
        public string currencyCode;
        public double localizedPrice;
    }

    public bool IsInitialized()
    {
        throw new System.NotImplementedException("Shop and prize machine");
    }

    public void BuyItem(string itemId)
    {
        throw new System.NotImplementedException("Shop and prize machine");
    }

    public void RestoreTransactions()
    {
        throw new System.NotImplementedException("Shop and prize machine");
    }

    public string GetProductName(string sku)
    {
        throw new System.NotImplementedException("Shop and prize machine");
    }

    public MarketItemInfo GetMarketItemInfo(string sku)
    {
        throw new System.NotImplementedException("Shop and prize machine");
    }
}
