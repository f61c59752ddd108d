/*
 * Describes stored lots that can be sold to the shop and routes each one to the right
 * StorageSellSlot layout. SellSlotInfo holds the shared fields, gets its price from
 * ShopPricesConfig and can be cloned. Each subclass fills those fields in its constructor from the
 * weapon config, the enhancement config, a card model or a contract. Every subclass overrides
 * Build(StorageSellSlot) with slot.Build(this), so overload resolution on the subclass type picks
 * the matching slot overload even when the caller only holds a SellSlotInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Cards;
using System;
using AstroLords.Buffs;

#region SellSlotBuilder
public class SellSlotBuilder : UIBuilder
{
    /// <summary>
    /// Empty default that derived builders are left to override.
    /// </summary>
    public virtual void Build(SellSlotInfo lotInfo)
    {       
    }
}
#endregion

#region BaseWeaponSellSlotInfo
public class BaseWeaponSellSlotInfo : SellSlotInfo
{
    public BaseWeaponSellSlotInfo(EntityType subType, int quantity)
    {
        SlotType = EntityCategory.Shell;
        SlotSubType = subType;
        // The description, name and picture all come from the config's type, so the sub type needs
        // a weapon config here.
        var kConfig = WeaponConfig.Instance.GetConfig(SlotSubType);
        SlotDescription = AstroLordsLocalization.getFormat("weapons_{0}_description", Entity.EntityTypeToName(kConfig.type));
        SlotName = AstroLordsLocalization.getFormat("weapons_{0}_name", Entity.EntityTypeToName(kConfig.type));
        IconName = AstroLordsLocalization.getImageFormat("weapons_{0}_picture", Entity.EntityTypeToName(kConfig.type));
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_PATRON_TITLE");
        Quantity = quantity;
    }

    public override void Build(StorageSellSlot slot)
    {
        // Here this has the static type BaseWeaponSellSlotInfo, so the weapon overload of
        // StorageSellSlot.Build is chosen.
        slot.Build(this);
    }
}
#endregion

#region MinibotSellSlotInfo
public class MinibotSellSlotInfo : SellSlotInfo
{
    public MinibotSellSlotInfo(int count)
    {
        Quantity = count;
        SlotType = EntityCategory.Minibot;
        SlotSubType = EntityType.Minibot;
        IconName = "minibot_icon_big";
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_MINIBOT_TITLE");
        SlotName = "minibot";
        SlotDescription = AstroLordsLocalization.getValue("SHOP_MINIBOT_TITLE");
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
#endregion

#region MicrochipSellSlotInfo
public class MicrochipSellSlotInfo : SellSlotInfo
{
    public MicrochipSellSlotInfo(int count)
    {
        Quantity = count;
        // Microchips share the Minibot category with minibots and are told apart by SlotSubType.
        SlotType = EntityCategory.Minibot;
        SlotSubType = EntityType.Microchip;
        IconName = "microchip_ico";
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_MICROCHIP_TITLE");
        SlotName = string.Empty;
        SlotDescription = AstroLordsLocalization.getValue("SHOP_MICROCHIP_TITLE");

        
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
#endregion

#region OfficerSellSlotInfo
public class OfficerSellSlotInfo : SellSlotInfo
{
    [Obsolete]
	public List<BuffInfo> buffs;
	public CardCoverType cardCoverType;
	public long time;
    public EntityType cardType;

    public OfficerSellSlotInfo(CardModel info)
    {
        SlotType = EntityCategory.Card;
        SlotSubType = info.EnhancementCardType;
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_OFFICER_TITLE");
        SlotName = info.getName;
        IconName = info.icon;
        SlotDescription = info.title; 
        // Both config lookups use SlotName, so the card's getName has to be an enhancement config
        // key.
        buffs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).buffs;
        cardCoverType = info.cardCoverType;
        // StorageSellSlot shows this time value on the officer lot's clock.
        time = AppFacade.ConfigController.timeEnhancementConfigByKey(SlotName).time;
        cardType = info.EnhancementCardType;

    }

	public override void Build(StorageSellSlot slot)
	{
		slot.Build(this);
	}
}
#endregion

#region ArtifactSellSlotInfo
public class ArtifactSellSlotInfo : SellSlotInfo
{
    public List<BuffInfo> buffs;
	public CardCoverType cardCoverType;
    public long time;
    public EntityType cardType;

    /// <summary>
    /// Leaves every field at its default value.
    /// </summary>
    public ArtifactSellSlotInfo()
    {
    }

    public ArtifactSellSlotInfo(CardModel info)
    {
        SlotType = EntityCategory.Card;
        SlotSubType = info.EnhancementCardType;
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_ARTIFACT_TITLE");
        SlotName = info.getName;
        IconName = info.icon;
        SlotDescription = AstroLordsLocalization.getValue(info.nameKey); 
        buffs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).buffs;
        cardCoverType = info.cardCoverType;
        cardType = info.EnhancementCardType;

	}

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
#endregion

#region ImproveSellSlotInfo
public class ImproveSellSlotInfo : SellSlotInfo
{
    public List<BuffInfo> buffs;
	public CardCoverType cardCoverType;
    public long time;
    public EntityType cardType;
    public ImproveSellSlotInfo(CardModel info)
    {
        SlotType = EntityCategory.Card;
        SlotSubType = info.EnhancementCardType;
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_IMPROVE_TITLE");
        SlotDescription = AstroLordsLocalization.getValue(info.nameKey); 
        IconName = info.icon;
        // Unlike the officer and artifact lots, SlotName comes from the card's name rather than
        // getName, and it keys the config lookup below.
        SlotName = info.name;
        buffs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).buffs;
        cardCoverType = info.cardCoverType;
        cardType = info.EnhancementCardType;
        Quantity = 1;
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
#endregion

#region ContractSellSlotInfo
public class ContractSellSlotInfo : SellSlotInfo
{
    public ContractModel contractInfo;

    public ContractSellSlotInfo(ContractModel info)
    {
        PopUpTitle = AstroLordsLocalization.getValue("SHOP_POPUP_SALES_CONTRACT_TITLE");
        Quantity = 1;
        SlotType = EntityCategory.Card;
        SlotName = string.Empty;
        // A contract has no sub type or name; the contract model itself travels in contractInfo
        // for the clock label.
        SlotSubType = EntityType.None;
        IconName = "contract_icon";
        contractInfo = info;
        SlotDescription = AstroLordsLocalization.getValue("SHOP_CONTRACT_TITLE"); 
    }

    public override void Build(StorageSellSlot slot)
    {
        slot.Build(this);
    }
}
#endregion

#region SellSlotInfo
public class SellSlotInfo
{
    /// <summary>
    /// Clone fills this from the enhancement config, and StorageSellSlot builds its buff icon row
    /// from it.
    /// </summary>
    public List<BuffConfig> BuffConfigs;
    public virtual string PopUpTitle { get; set; }
    public virtual int Quantity { get; set; }
    public virtual string SlotName { get; set; }
    public virtual EntityType SlotSubType { get; set; }
    public virtual EntityCategory SlotType { get; set; }
    public virtual string IconName { get; set; }
    public string SlotDescription { get; set; }

    /// <summary>
    /// Nothing is cached here; each call asks ShopPricesConfig again for this object.
    /// </summary>
    public EntityContainer GetPrice()
    {
        return ShopPricesConfig.GetSellToShopPrice(this);
    }

    /// <summary>
    /// Does nothing for a plain SellSlotInfo, and that includes any object returned by Clone.
    /// </summary>
    public virtual void Build(StorageSellSlot slot)
    {
    }

    /// <summary>
    /// Always creates a base SellSlotInfo, so subclass fields such as buffs, cardCoverType or
    /// contractInfo are not carried over and the clone's Build does nothing.
    /// </summary>
    public virtual SellSlotInfo Clone()
    {
        SellSlotInfo kClone = new SellSlotInfo();
        kClone.PopUpTitle = PopUpTitle;
        kClone.Quantity = Quantity;
        kClone.SlotName = SlotName;
        kClone.SlotSubType = SlotSubType;
        kClone.SlotType = SlotType;
        kClone.IconName = IconName;
        kClone.SlotDescription = SlotDescription;
        // This assigns BuffConfigs on the clone from the enhancement config.
        // It also needs SlotName to be an enhancement config key.
        kClone.BuffConfigs = AppFacade.ConfigController.enhancementConfigByKey(SlotName).BuffsConfig;
        return kClone;
    }
}
#endregion
