/*
 * Shows one ship weapon: it builds a ShipSlot from the weapon info, sets the icon and count label,
 * and moves the slot to the position of the assigned color circle.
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
using AstroLords.Tweening;
using UnityEngine;

public class ShipWeaponSlot : MonoBehaviour
{
    
    public GameObject _objColorCircle;

    [SerializeField]
    private UISprite _weaponIcon;

    [SerializeField]
    private UILabel _lblWeaponCount;

    /// <summary>
    /// Fixed icon size applied on every Build, whatever size the sprite had before.
    /// </summary>
    private Vector3 slotIconScale = new Vector3(54f, 54f, 0f);


    public void Build(ShipWeaponInfo data)
    {
        ShipSlot tempWeapon = new ShipSlot(data);
        _weaponIcon.spriteName = tempWeapon.icon;
        _weaponIcon.transform.localScale = slotIconScale;
        _lblWeaponCount.text = tempWeapon.quantity.ToString();
        // Copies the circle's localPosition to this slot. The positions only line up on screen if
        // both objects share the same parent space.
        gameObject.transform.localPosition = _objColorCircle.transform.localPosition;
    }
}
