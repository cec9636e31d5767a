/*
 * Holds the coin reward for a watched ad and the bolt price for each item rarity.
 */
using SharedStructures;
using UnityEngine;
using UnityEngine.UI;

public static class RewardValues
{

    public const int AD_REWARD = 30;

    public const int COMMON_BOLTS_PRICE = 999;
    public const int RARE_BOLTS_PRICE = 9999;
    public const int LEGENDARY_BOLTS_PRICE = 99999;

    public static int GetRarityBoltPrice(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return COMMON_BOLTS_PRICE;


            case Rarity.Rare:
                return RARE_BOLTS_PRICE;


            case Rarity.Legendary:
                return LEGENDARY_BOLTS_PRICE;


            // Any other rarity logs an error and returns -1, and callers receive that as the
            // price.
            default:
                UnityEngine.Debug.LogError("ERROR! bolt price not set for " + rarity);
                return -1;

        }
    }
}
