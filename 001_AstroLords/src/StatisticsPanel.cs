/*
 * Fills the captain statistics popup: ship view, battle stats, cards on board, the banish button
 * and a buff list grouped by category. Show stores the captain, so it must run before the click
 * handlers, which act on that captain. For an own captain on a base, the buff list is filtered
 * from the current player's buffs; otherwise the captain computes its own. After filling, it plays
 * most table tweens in reverse, repositions the table and resets the scroll position.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Generals;
using AstroLords.Hangar;
using AstroLords.Player;
using AstroLords.Shop;
using Assets.Scripts.Base.Logic;
using UnityEngine;

public class StatisticsPanel : MonoBehaviour
{
    [SerializeField] private ShipViewNotBattle _shipView;
    [SerializeField] private ShipBattleStatsView _shipBattleStats;
    [SerializeField] private GameObject _toHangarButtonParent;
    [SerializeField] private GameObject _banishButtonParent;
    [SerializeField] private CardHolderView _cardsOnBoard;
    [SerializeField] private UITable _statisticsTopTable;
    [SerializeField] private BuffsCategoriesView _buffsCategoriesPrefab;
    [SerializeField] private BuffsCategoriesView _buffsCategories;

    private LordInfo _captain;

    public void Show(LordInfo captain)
    {
        _captain = captain;

        if (_shipView != null)
        {
            _shipView.SetObservedCaptain(captain);
        }

        // For a captain owned by someone else, the captain is switched to its own calculated buffs
        // before the battle stats are shown, so this step must come before _shipBattleStats.Show.
        if (_captain.Owner != PlayerModel.CurrPlayer)
        {
            captain.SetUseOnlyCaptainCalculatedBuffs();
        }

        if (_shipBattleStats != null)
        {
            _shipBattleStats.Show(captain.ship);
        }

        bool hasSupportMission = GetCaptainsSupportMission() != null;
        if (_toHangarButtonParent != null)
        {
            // The to-hangar button is always hidden by Show.
            _toHangarButtonParent.SetActive(false);
        }
        if (_banishButtonParent != null)
        {
            // Banish is offered only while viewing the current player's own data and when a
            // support mission exists whose owner name matches the captain's owner.
            _banishButtonParent.SetActive(hasSupportMission && BaseView2.ShownPlayer.Id == PlayerModel.CurrPlayer.Id);
        }

        if (_cardsOnBoard != null)
        {
            _cardsOnBoard.SetCardsHolder(_captain.CardsHolder, null, false, null, true,
                delegate(ShopCardLot lot) { ShopItemInfoPopup.ShowIdentifiableInfo(lot); });
        }

        // The categories view is created from the prefab under the table on the first Show and
        // reused on later calls.
        if (_buffsCategories == null)
        {
            _buffsCategories = NGUITools.AddChild(_statisticsTopTable.gameObject, _buffsCategoriesPrefab.gameObject, true).GetComponent<BuffsCategoriesView>();
        }

        List<BuffConfigAndDescriptorPair> buffViewList;
        if (captain.IsOwn && captain.position.Type == BaseLordLocation.LordsPositionType.BASE)
        {
            buffViewList = FilterBuffsAppliedOn(captain);
        }
        else
        {
            buffViewList = captain.CalcBuffsFromCaptain();
        }
        _buffsCategories.Show(buffViewList);

        CloseTweens();
    }

    /// <summary>
    /// Keeps player buffs that have both LORD_ID and LORD_TYPE predicates, whose LORD_TYPE constant
    /// is neither starbase type, and whose SHIP_TYPE constant is not STARBASE. A buff must also
    /// have a LORD_ID condition that AppliesTo accepts for the captain's id. Each kept buff becomes
    /// one config and descriptor pair; with no buffs the list is empty.
    /// </summary>
    private List<BuffConfigAndDescriptorPair> FilterBuffsAppliedOn(LordInfo captain)
    {
        List<BuffConfigAndDescriptorPair> res = new List<BuffConfigAndDescriptorPair>();
        var ownBuffsForCaptain =
            PlayerModel.CurrPlayer.Buffs.GetBuffs();
        foreach (Buff buff in ownBuffsForCaptain)
        {
            if (!buff.Config.PredicateExists(BuffConfig.MacrosPredicate.LORD_ID))
            {
                continue;
            }
            if (!buff.Config.PredicateExists(BuffConfig.MacrosPredicate.LORD_TYPE))
            {
                continue;
            }
            if (buff.Config.GetConstantValue(BuffConfig.MacrosPredicate.LORD_TYPE)
                == Buff.ConvertMacrosPredicateToInt(BuffConfig.MacrosPredicate.LORD_TYPE,
                    Entity.EntityTypeToName(EntityType.Starbase)))
            {
                continue;
            }
            if (buff.Config.GetConstantValue(BuffConfig.MacrosPredicate.LORD_TYPE)
                == Buff.ConvertMacrosPredicateToInt(BuffConfig.MacrosPredicate.LORD_TYPE,
                    Entity.EntityTypeToName(EntityType.StarbasePremium)))
            {
                continue;
            }
            if (buff.Config.GetConstantValue(BuffConfig.MacrosPredicate.SHIP_TYPE)
                == Buff.ConvertMacrosPredicateToInt(BuffConfig.MacrosPredicate.SHIP_TYPE,
                    ShipType.STARBASE.ToString()))
            {
                continue;
            }
            if (!Buff.AppliesTo(
                    buff.GetMacrosType(BuffConfig.MacrosPredicate.LORD_ID),
                    buff.GetValueByMacrosPredicate(BuffConfig.MacrosPredicate.LORD_ID), captain.Id))
            {
                continue;
            }
            res.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
        }
        return res;
    }

    public void OnGoToHangarClick ()
    {
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closeAllPopups();
        // Points the shown player at the current player and the captain's base before the hangar
        // scene loads, leaving any active battle first.
        BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, _captain.position.BaseId);
        if (BattleClient.BattleEntered)
        {
            BattleClient.ExitBattle();
        }
        Scene.LoadScene("hangar", false);
    }

    public void OnBanishAllyClick()
    {
        // The popup closes only when BanishCaptain reports success.
        if (GeneralController.BanishCaptain(_captain))
        {
            PopUpController.Instance.closePopup();
        }
    }

    private SupportMissionInfo GetCaptainsSupportMission()
    {
        return BaseView2.ShownPlayer.Missions.getSupportMissionIdByOwnerName(_captain.Owner.Name);
    }

    /// <summary>
    /// Every tweener under the table except the first one found plays backwards. Then the table is
    /// repositioned and any draggable panel on its parent scrolls back to the start.
    /// </summary>
    private void CloseTweens()
    {
        if (_statisticsTopTable != null)
        {
            int i = 0;
            var tweenArray = _statisticsTopTable.GetComponentsInChildren<UITweener>(true);
            foreach (UITweener tween in tweenArray)
            {
                if (i != 0)
                {
                    tween.Play(false);
                }
                i++;
            }
            _statisticsTopTable.repositionNow = true;

            UIDraggablePanel draggablePanel =
            _statisticsTopTable.transform.parent.GetComponent<UIDraggablePanel>();
            if (draggablePanel != null)
            {
                draggablePanel.ResetPosition();
            }
        }
    }

    public void RepositionStatisticsTable()
    {
        if (_statisticsTopTable != null)
        {
            _statisticsTopTable.repositionNow = true;
        }
    }
}
