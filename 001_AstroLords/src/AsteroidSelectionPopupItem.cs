/*
 * Shows one base in a selection popup: its icon, name and location, and, for the player's own
 * bases, a countdown. Show must get a DiplomacyBaseInfo as value; any other type leaves _aster
 * null and the first field access throws. Show also sets up the starbase switch, and Update then
 * recomputes the countdown every frame.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using UnityEngine;

public class AsteroidSelectionPopupItem : ElementSelectionPopupItem
{
    [SerializeField] private UILabel _coo;
    [SerializeField] private UILabel _remainingTime;

    [SerializeField] private StarbaseSwitchView _starbaseSwitch;

    DiplomacyBaseInfo _aster;

    public override void Show(string name, Func<string> secondaryName,
        string ico, string secondaryIco, object value, string atlasName, bool isChecked)
    {
        _aster = value as DiplomacyBaseInfo;

        _ico.spriteName = AtlasManager.GetBaseIconPicName(_aster.Type);
        _name.text = _aster.BaseName;
        _coo.text = _aster.GetFormattedLocationInfo();

        _remainingTime.gameObject.SetActive(RemainingTimeShown);
        
        if (_starbaseSwitch != null)
        {
            // The base model is looked up on the base's owner by id; the switch is initialized and
            // shown only when that lookup finds a model.
            IReadonlyBaseModel model = _aster.Owner.GetBaseModel(_aster.id);
            if (model != null)
            {
                _starbaseSwitch.Init(model);
            }
            _starbaseSwitch.gameObject.SetActive(model != null);
        }

        UpdateRemainingTime();
    }

    void Update()
    {
        UpdateRemainingTime();
    }

    void UpdateRemainingTime()
    {

        if (!RemainingTimeShown)
        {
            return;
        }

        // Time left is the expiration time minus the current server tick, so the label counts down
        // as the server tick advances.
        long expirationTimeLeft = PlayerModel.CurrPlayer.GetBaseModel(_aster.id).ExpirationTime -
                                  AppGlobalVariables.ServerTick;
        _remainingTime.text = expirationTimeLeft.ToDayHourMinutesSecondsString(3);
    }

    bool RemainingTimeShown
    {
        get
        {
            // The countdown applies only to the player's own bases whose index is not 0.
            return _aster != null && _aster.IsOwn && _aster.index != 0;
        }
    }
}
