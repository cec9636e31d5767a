namespace SharedStructures
{
    /// <summary>
    /// The items sold in the shop.
    /// </summary>
    public static class DriveAheadStoreAssets
    {
        public class StoreItem
        {
            public string Name { get; private set; }
            public string ItemId { get; private set; }

            public StoreItem(string name, string itemId)
            {
                Name = name;
                ItemId = itemId;
            }
        }

        public class CoinPack : StoreItem
        {
            public int CurrencyAmount { get; private set; }

            public CoinPack(string name, string itemId, int currencyAmount) : base(name, itemId)
            {
                CurrencyAmount = currencyAmount;
            }
        }

        public static CoinPack WARM_UP_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static CoinPack JUMP_START_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static CoinPack FLYING_START_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static CoinPack SUPER_SPECIAL_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static CoinPack NITROUS_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static CoinPack TURBOCHARGER_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static CoinPack SUPER_SPECIAL_SALE_PACK { get { throw new System.NotImplementedException("Shop and prize machine"); } }
        public static StoreItem GOLDEN_HELMET { get { throw new System.NotImplementedException("Shop and prize machine"); } }

        public static int GetDefaultCoinAmoutForPack(CoinPack pack)
        {
            throw new System.NotImplementedException("Shop and prize machine");
        }

        /// <summary>
        /// The coins a pack gives now, sale included.
        /// </summary>
        public static int GetCurrentCoinAmoutForPack(CoinPack pack)
        {
            throw new System.NotImplementedException("Shop and prize machine");
        }

        public static string GetMarketPriceAndCurrencyForItem(string sku)
        {
            throw new System.NotImplementedException("Shop and prize machine");
        }

        public static bool IsChristmasHolidaySaleActive()
        {
            throw new System.NotImplementedException("Shop and prize machine");
        }
    }
}
