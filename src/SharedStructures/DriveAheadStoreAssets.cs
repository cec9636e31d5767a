using System;

namespace SharedStructures
{
    /// <summary>
    /// The items sold in the shop: the coin packs, paid out in the coin currency, and the golden
    /// helmet. An item's ItemId is its product id in the store.
    /// </summary>
    public static class DriveAheadStoreAssets
    {
        // The holiday sale runs from this day of December to the end of the year and multiplies
        // the coins of every pack.
        private const int ChristmasSaleFirstDay = 20;
        private const int ChristmasSaleCoinMultiplier = 2;

        public static readonly VirtualCurrency COIN_CURRENCY = new VirtualCurrency("Coins", "The coins of the game", "currency_coins");

        public static readonly VirtualCurrencyPack WARM_UP_PACK = new VirtualCurrencyPack("Warm Up Pack", "500 coins", "sku_warm_up_pack", 500, COIN_CURRENCY.ItemId);
        public static readonly VirtualCurrencyPack JUMP_START_PACK = new VirtualCurrencyPack("Jump Start Pack", "1200 coins", "sku_jump_start_pack", 1200, COIN_CURRENCY.ItemId);
        public static readonly VirtualCurrencyPack FLYING_START_PACK = new VirtualCurrencyPack("Flying Start Pack", "2500 coins", "sku_flying_start_pack", 2500, COIN_CURRENCY.ItemId);
        public static readonly VirtualCurrencyPack SUPER_SPECIAL_PACK = new VirtualCurrencyPack("Super Special Pack", "6000 coins", "sku_super_special_pack", 6000, COIN_CURRENCY.ItemId);
        public static readonly VirtualCurrencyPack NITROUS_PACK = new VirtualCurrencyPack("Nitrous Pack", "15000 coins", "sku_nitrous_pack", 15000, COIN_CURRENCY.ItemId);
        public static readonly VirtualCurrencyPack TURBOCHARGER_PACK = new VirtualCurrencyPack("Turbocharger Pack", "40000 coins", "sku_turbocharger_pack", 40000, COIN_CURRENCY.ItemId);
        public static readonly VirtualCurrencyPack SUPER_SPECIAL_SALE_PACK = new VirtualCurrencyPack("Super Special Sale Pack", "12000 coins", "sku_super_special_sale_pack", 12000, COIN_CURRENCY.ItemId);

        public static readonly VirtualCurrencyPack[] CURRENCY_PACKS = { WARM_UP_PACK, JUMP_START_PACK, FLYING_START_PACK, SUPER_SPECIAL_PACK, NITROUS_PACK, TURBOCHARGER_PACK, SUPER_SPECIAL_SALE_PACK };

        public static readonly VirtualGood GOLDEN_HELMET = new VirtualGood("Golden Helmet", "Doubles the coins of every reward", "sku_golden_helmet");

        public static int GetDefaultCoinAmoutForPack(VirtualCurrencyPack pack)
        {
            return pack.CurrencyAmount;
        }

        /// <summary>
        /// The coins a pack gives now, sale included.
        /// </summary>
        public static int GetCurrentCoinAmoutForPack(VirtualCurrencyPack pack)
        {
            return IsChristmasHolidaySaleActive() ? pack.CurrencyAmount * ChristmasSaleCoinMultiplier : pack.CurrencyAmount;
        }

        /// <summary>
        /// The store's price of the item with its currency, or empty while the store has none.
        /// </summary>
        public static string GetMarketPriceAndCurrencyForItem(string sku)
        {
            IAPManager.MarketItemInfo info = GameManager.Instance.IAPManager.GetMarketItemInfo(sku);
            return info == null ? string.Empty : info.localizedPrice.ToString("0.00") + " " + info.currencyCode;
        }

        public static bool IsChristmasHolidaySaleActive()
        {
            DateTime today = GameManager.Instance.today;
            return today.Month == 12 && today.Day >= ChristmasSaleFirstDay;
        }
    }
}
