/*
 * Serializable containers for grouped storage slots. Three lists hold categories, and each
 * category carries its localized name, icon and rows of slots.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using UnityEngine;

[System.Serializable]
public class StorageStruct
{
    public List<StorageCategoryStruct> baseSlots;
    public List<StorageCategoryStruct> unicalSlots;
    public List<StorageCategoryStruct> allSlots;
}

[System.Serializable]
public class StorageCategoryStruct
{
    public StorageSlotCategory category;
    public string name;
    public string icon;
    public List<List<StorageSlot>> rows; //Rows of slots

    public StorageCategoryStruct (StorageSlotCategory category)
    {
        this.category = category;
        // The category enum is formatted by name into the key, so LASERS yields
        // "GAME_WEAPON_CATEGORY_LASERS".
        name = AstroLordsLocalization.getFormat("GAME_WEAPON_CATEGORY_{0}", category);
        icon = AstroLordsLocalization.getImageFormat("GAME_WEAPON_CATEGORY_{0}_ICON", category); ;
        rows = new List<List<StorageSlot>>();
    }

    /// <summary>
    /// Logs each slot's own category next to the category of the struct holding it.
    /// </summary>
    public void DebugStorageCategoryStruct()
    {
        foreach (List<StorageSlot> subSlots in rows)
        {
            foreach (StorageSlot storageSlot in subSlots)
            {
                Debug.Log("++++++ Storage slot data: " + storageSlot.category + " in category: " + this.category);
            }
        }
    }
}
