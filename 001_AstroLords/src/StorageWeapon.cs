/*
 * Builds one category block of the storage list. It lays out a grid of StorageWeaponSlot children,
 * three per row, one for each weapon with a positive quantity that is not a Bazooka. It then fills
 * a count label, a localized category title and a title icon. When no weapon qualifies, it sets
 * NeedToDelete and returns before any label is touched.
 */
using System.Collections.Generic;

using UnityEngine;

using AstroLords.Domain;
using AstroLords.OortCloud;
using AstroLords.Base;

using Assets.Scripts.Common;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Base.UnitManipulation;
using Assets.Scripts.Render;
using Assets.Scripts.AstroLords.Config;

using AstroLords.UI.Shop.Helper;

public class StorageWeapon : UIBuilder {
    /// <summary>
    /// The offsets place the first slot; each further column adds SlotWidth to x and each row
    /// subtracts SlotHeight from y. Example: the fifth placed slot (column 1, row 1) lands at (-18,
    /// -240, -0.1).
    /// </summary>
    const float XOffset = -168f;
    const float YOffset = -90f;
    const float ZOffset = -0.1f;

    const float SlotWidth = 150f;
    const float SlotHeight = 150f;

    public UIBuilder WeaponSlot;
    public UILabel Name;
    public UILabel Count;

    public bool NeedToDelete;

    readonly Vector3 titleIconScale = new Vector3(22f, 22f, 1f);
    readonly Vector3 titleIconPosition = new Vector3(-220f, 0f, 0f);

    public StorageWeapon() {
        
    }

    public void Build(List<ShopWeaponInfo> weapons, WeaponCategory waponCategory, bool unique) {
        // Reset on every call, so a reused block does not keep a flag from an earlier build.
        NeedToDelete = false;
        //  Build
        int column = 0;
        int row = 0;
        int blockCount = 0;

        for (int i = 0; i < weapons.Count; i++) {
            if (weapons[i].Weapon.quantity < 1) {
                continue;
            }
            if (weapons[i].Weapon.type == EntityType.Bazooka) {
                continue;
            }
            // Counts only weapons that passed both filters. This number becomes the Count text,
            // for example (4) for four qualifying weapons.
            blockCount++;
            ShopWeaponInfo info = weapons[i];
            if (info.Weapon.quantity == 0) {
                continue;
            }
            StorageWeaponSlot slot = AddChild(WeaponSlot, new Vector3(SlotWidth * column + XOffset, -(SlotHeight * row) + YOffset, ZOffset)).GetComponent<StorageWeaponSlot>();
            // Each slot is linked to this block's draggable panel, so dragging a slot scrolls the
            // list.
            slot.SetDraggablePanel(ParentUIDraggablePanel);
            slot.Build(info);
            // Wraps after the third column. row only grows, so later slots move downward.
            if (++column >= 3) {
                column = 0;
                row++;
            }
        }

        //  Labels
        if (blockCount == 0) {
            NeedToDelete = true;
            return;
        }
        Count.text = "(" + blockCount.ToString() + ")";

        string title = string.Empty;
        string titleIconName = string.Empty;

        if (unique) {
            title = AstroLordsLocalization.getValue("SHOP_UNIC_PATRONS_TITLE");
            titleIconName = "title_purple";
        }
        {
            titleIconName = "seporation_icon";
        }
        title = AstroLordsLocalization.GetWeaponCategoryName(waponCategory);
        // The icon is added as a child of this block, at titleIconPosition to the left of the
        // title.
        NGUIToolsHelper.AddUISlicedSprite(titleIconName, titleIconScale, titleIconPosition, gameObject);
        Name.text = title;

        if (weapons.Count == 1 && weapons[0].Weapon.type == EntityType.Bazooka) {
            NeedToDelete = true;
            return;
        }
    }

}
