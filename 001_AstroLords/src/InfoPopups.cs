/*
 * Sends requests for info about an entity, a statistic or a card to the popup that shows it. The
 * main Show overload picks the popup from the entity's category and fills in the shown player and
 * base where counts or capacities are needed. The other methods pass fixed localization keys and
 * icon names to the general info popup, or wrap a card in a shop lot.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Shop;

class InfoPopups
{
    /// <summary>
    /// The single-argument overload shows counts on the base by default.
    /// </summary>
    public static void Show(EntityType type)
    {
        Show(type, Vector3.zero, true);
    }

    public static void Show(EntityType type, bool showCountsOnBase)
    {
        Show(type, Vector3.zero, showCountsOnBase);
    }

    public static void Show(EntityType type, Vector3 popupShift, bool showCountsOnBase)
    {
        // EntityType.Experiance is checked before the category lookup and has its own popup.
        if (type == EntityType.Experiance)
        {
            ShowExperianceInfo();
            return;
        }
        EntityCategory category = Entity.EntityTypeToCategory(type);
        switch (category)
        {
            case EntityCategory.Building:
                // Buildings are always shown at level 1.
                GeneralInfoPopup2.Show(type, 1);
                break;
            case EntityCategory.Shell:
                // The -1 values and false are passed to WeaponInfoPopup unchanged; the id is that
                // of the player whose base is shown.
                WeaponInfoPopup.Show(type, -1, -1, -1, false, AstroLords.Player.BaseView2.ShownPlayer.Id);
                break;
            case EntityCategory.People:
            case EntityCategory.Microchip:
            case EntityCategory.Minibot:
            case EntityCategory.Resource:
            case EntityCategory.Currency:
                int capacity = AstroLords.Player.BaseView2.ShownBase.GetStorageCapacity(Entity.EntityTypeToCategory(type));
                // An int.MaxValue capacity becomes -1, so unlimited storage is handled like
                // storage with no capacity.
                if (capacity == int.MaxValue)
                    capacity = -1;
                // When counts are wanted and the capacity is finite, the lot gets both the count
                // and the capacity. Otherwise it gets the count, or -1 when counts are off.
                // Example: a capacity of int.MaxValue becomes -1, so the count-only lot is used
                // even with showCountsOnBase set.
                if (showCountsOnBase && capacity != -1)
                {
                    AstroLords.Shop.ShopItemInfoPopup.ShowEnumerableInfo(new AstroLords.Shop.ShopCountableLot(
                        type,
                        AstroLords.Player.BaseView2.ShownPlayer.EntitiesCount(type, AstroLords.Player.BaseView2.ShownBaseId),
                        AstroLords.Player.BaseView2.ShownBase.GetStorageCapacity(Entity.EntityTypeToCategory(type)),
                        false));
                }
                else
                {
                    AstroLords.Shop.ShopItemInfoPopup.ShowEnumerableInfo(new AstroLords.Shop.ShopCountableLot(
                                                                         type,
                                                                         showCountsOnBase ? AstroLords.Player.BaseView2.ShownPlayer.EntitiesCount(type, AstroLords.Player.BaseView2.ShownBaseId) : -1,
                                                                         false));
                }
                break;
            default:
                // Any category not listed above only logs an error and shows nothing.
                Debug.LogError("InfoPopups.Show not implemented for item " + type.ToString());
                break;
        }
    }

    public static void ShowEnergy(bool showCountOnBase)
    {
        AstroLords.UI.GeneralInfoPopup.ShowEnergy(showCountOnBase);
    }

    public static void ShowShell(bool showCountOnBase)
    {
        AstroLords.UI.GeneralInfoPopup.ShowShells(showCountOnBase);
    }

    public static void ShowKillsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowKillsCount();
    }

    public static void ShowDeathesCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowDeathesCount();
    }

    public static void ShowExperianceInfo()
    {
        AstroLords.UI.GeneralInfoPopup.ShowExperianceInfo();
    }

    public static void ShowRewardInfo()
    {
        AstroLords.UI.GeneralInfoPopup.ShowRewardInfo();
    }

    public static void ShowTropheysCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowTropheysCount();
    }

    public static void ShowEarnedMicrochipsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedMicrochipsCount();
    }

    public static void ShowLostMinibotsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowLostMinibotsCount();
    }

    public static void ShowEarnedTritiumCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedTritiumCount();
    }

    public static void ShowEarnedMineralsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedMineralsCount();
    }

    public static void ShowEarnedCreditsCount()
    {
        AstroLords.UI.GeneralInfoPopup.ShowEarnedCreditsCount();
    }

    /// <summary>
    /// This and the next two helpers take the title and description from localization and pass a
    /// fixed sprite name.
    /// </summary>
    public static void ShowCredisPerMinibotsCount()
    {
        AstroLords.UI.GeneralInfoPopup.Show(
            AstroLordsLocalization.getValue("END_FIGHT_CREDITS_PER_MINIBOT_TITLE"),
            AstroLordsLocalization.getValue("END_FIGHT_CREDITS_PER_MINIBOT_DESCRIPTION"),
            "damage-credits-big");
    }

    public static void ShowDestroyedMinibotsCount()
    {
        AstroLords.UI.GeneralInfoPopup.Show(
            AstroLordsLocalization.getValue("END_FIGHT_DESTROYED_MINIBOTS_TITLE"),
            AstroLordsLocalization.getValue("END_FIGHT_DESTROYED_MINIBOTS_DESCRIPTION"),
            "minibot_icon_damage");
    }

    public static void ShowEarnedCreditsForVictory()
    {
        AstroLords.UI.GeneralInfoPopup.Show(
            AstroLordsLocalization.getValue("END_FIGHT_CREDITS_FOR_VICTORY_TITLE"),
            AstroLordsLocalization.getValue("END_FIGHT_CREDITS_FOR_VICTORY_DESCRIPTION"),
            "win-mission");
    }

    public static void ShowShellsInfo()
    {
        AstroLords.UI.GeneralInfoPopup.Show(
            AstroLordsLocalization.getValue("END_FIGHT_SHELLS_TITLE"),
            AstroLordsLocalization.getValue("END_FIGHT_SHELLS_DESCRIPTION"),
            AppGlobalVariables.MobileUI ? "ico - resource shels" : "ammo");
    }

    public static void ShowWithMainAdvisor(string title, string text)
    {
        GeneralInfoPopup2.Show(title, text);
    }

    public static void Show(AstroLords.Shop.ShopCardLot lot)
    {
        ShopItemInfoPopup.ShowIdentifiableInfo(lot);
    }

    public static void Show(AstroLords.Cards.CardModel card)
    {
        // A card is wrapped in a ShopCardLot with false and shown like any other card lot.
        ShopItemInfoPopup.ShowIdentifiableInfo(new ShopCardLot(card, false));
    }
}
