/*
 * Shows one ship of a replay team as an icon, with an optional destroyed marker.
 */
using Astrolords.Datatypes;
using Astrolords.Enums;
using Astrolords.Expressions;
using AstroLords.Beans;
using AstroLords.Domain;
using AstroLords.Domain.Artefacts;
using AstroLords.Domain.Battles;
using AstroLords.Domain.Charts;
using AstroLords.Domain.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Government;
using AstroLords.Domain.LoadingScreen;
using AstroLords.Domain.Modifiers;
using AstroLords.Domain.Payment;
using AstroLords.Domain.Planets;
using AstroLords.Domain.Plugins;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Tutorial;
using AstroLords.Domain.UI;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using AstroLords.Tutorial;
using UnityEngine;


public class ReplayShipView : MonoBehaviour
{
    [SerializeField]
    private UISprite _ico;
    [SerializeField]
    private GameObject _destroyedParent;

    /// <summary>
    /// The destroyed marker appears only when spoilers are on and the ship died at least once.
    /// Starbases take their icon from the building picture for their level; every other ship uses
    /// the icon for its type.
    /// </summary>
    public void Show(RepeatInfo.Ship ship, bool spoilersOn)
    {
        _destroyedParent.SetActive(spoilersOn && ship.DeathCount > 0);
        if (Battle.ShipBase.IsStarbase(ship.ShipType))
        {
            _ico.spriteName = AtlasManager.GetBuildingPictureName(EntityType.Starbase, ship.Level);
        }
        else
        {
            _ico.spriteName = AtlasManager.GetShipIcon(ship.ShipType);
        }
    }
}
