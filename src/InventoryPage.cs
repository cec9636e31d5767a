/*
 * Fills each InventoryPageSlot found among this object's children from a list of item infos,
 * pairing slots and infos by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SharedStructures;
using Serializer;

public class InventoryPage : MonoBehaviour {

    private InventoryPageSlot[] _slots;

    /// <summary>
    /// Initializes an empty InventoryPage.
    /// </summary>
    public void InitInventoryPage(List<ContentInfo> infos)
    {
        _slots = GetComponentsInChildren<InventoryPageSlot>();
        // A shorter list is padded with nulls in place, which grows the caller's list and makes
        // PopulateSlot disable the extra slots; infos beyond the slot count are ignored.
        if (infos.Count < _slots.Length)
        {
            int toAdd = _slots.Length - infos.Count;
            for (int i = 0; i < toAdd; i++)
            {
                infos.Add(null);
            }
        }
        
        for (int i = 0; i < _slots.Length; i++)
        {
            _slots[i].InitInventoryPageSlot();
            _slots[i].PopulateSlot(infos[i]);
        }
    }
}
