/*
 * A single weapon tile in the storage grid. Build shows the quantity, a bubble sprite coloured by
 * the weapon's configured sector, and the weapon's shell icon. Clicking the tile opens the sell
 * popup for that weapon.
 */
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

public class StorageWeaponSlot : UIBuilder {
    readonly Vector3 _bubleScale = new Vector3(60,60,1);
    readonly Vector3 _bublePosition = new Vector3(0,10,0);
    readonly Vector3 _weaponIconScale = new Vector3(60,60,1);
    readonly Vector3 _weaponIconPosition = new Vector3(1, 10, 0);

    ShopWeaponInfo _shopLotInfo;

    public UILabel Count;

    public void Build(ShopWeaponInfo shopLotInfo) {
        // The info is stored before the null check, and OnClick reads it later.
        _shopLotInfo = shopLotInfo;
        if (_shopLotInfo == null) {
            return;
        }

        Count.text = shopLotInfo.Weapon.quantity.ToString();

        // The bubble sprite name comes from kQuarterColors, indexed by the sector in the weapon
        // type's config.
        NGUIToolsHelper.AddUISlicedSprite(AtlasManager.kQuarterColors[WeaponConfig.Instance.GetConfig(_shopLotInfo.Weapon.type).sector], _bubleScale, _bublePosition, this.gameObject, 6);

        // The sprite is created with one name and then switched to the shell icon for the weapon
        // type.
        UISprite weaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, this.gameObject, 7);
        weaponIcon.spriteName = AtlasManager.GetShellIcon(_shopLotInfo.Weapon.type);       
    }

    /// <summary>
    /// Reads type and quantity from the stored info at click time and passes them to the popup
    /// named PopupSell.
    /// </summary>
    void OnClick() {
        BaseWeaponSellSlotInfo weaponSlotInfo = new BaseWeaponSellSlotInfo(_shopLotInfo.Weapon.type, _shopLotInfo.Weapon.quantity);
        AppFacade.PopUpController.showPopUpWithData("PopupSell", weaponSlotInfo);
    }
}
