/*
 * Battle leave popup that shows either a single button or retreat-plus-cancel buttons, depending
 * on whether the current battle allows retreat. The retreat config comes from ConfigBattleRetreat
 * by battle type. Each frame, Update refreshes a countdown to the start timeout and shows whether
 * a retreat is already under way. With no battle instance, Config is null and the popup does
 * nothing.
 */
using System;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using Assets.Scripts.Common.Animations;
using AstroLords.UI;
using Battle;
using Battle.BattleInventory;
using UnityEngine;
using static AppFacade;
using AstroLords.Domain;
using Arena;
using AstroLords.UI.InternalMail;
using AstroLords.UI.TheBattle;
using Assets.Scripts.Common;
using Battle.Effects;

public class LeaveBattlePopup : MonoBehaviour
{
    [SerializeField]
    private GameObject _oneButtonParent;
    [SerializeField]
    private GameObject _twoButtonsParent;

    [SerializeField]
    private GameObject _timeoutParent;
    [SerializeField]
    private GameObject _inProcessParent;

    [SerializeField]
    private UILabel _timeoutLabel;

    public static void Show()
    {
        AppFacade.PopUpController.showPopUp("Battle/LeaveBattlePopup");
    }

    public static ConfigBattleRetreat.BattleTypeConfig Config
    {
        get
        {
            if(BattleInstance.Instance == null){
                return null;
            }

            // When the alien flag is defined, the lookup also passes the inverse of IsWithAliens;
            // otherwise only the battle type is used.
            if (BattleInstance.Instance.WithAliensDefined)
                return ConfigBattleRetreat.Instance.GetBattleTypeConfig(
                BattleInstance.Instance.Type,
                !BattleInstance.Instance.IsWithAliens);

            return
                ConfigBattleRetreat.Instance.GetBattleTypeConfig(
                    BattleInstance.Instance.Type);
        }
    }

    static bool RetreatEnabled
    {
        get
        {
            // A preset marked CantRetreat blocks retreat before the config is checked. This reads
            // BattleInstance.Instance without a null check, so the callers here check Config
            // first, which returns null when there is no instance.
            if (!string.IsNullOrEmpty(BattleInstance.Instance.PresetName) && BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName].CantRetreat)
            {
                return false;
            }

            if (Config == null)
            {
                return false;
            }

            return Config.Enabled;
        }
    }

    void OnEnable()
    {
        if (Config == null)
        {
            return;
        }

        gameObject.transform.localScale = Vector3.one;

        _inProcessParent.gameObject.SetActive(false);

        if (RetreatEnabled)
        {
            _oneButtonParent.SetActive(false);
            _twoButtonsParent.SetActive(true);
        }
        else
        {
            _oneButtonParent.SetActive(true);
            _twoButtonsParent.SetActive(false);
        }
    }

    void Update()
    {
        if(Config == null)
        {
            return;
        }
        if (RetreatEnabled)
        {
            // Remaining time is the start timeout minus the ticks since the battle started. For
            // example, StartTimeout 30000 with 12000 elapsed gives 18000. Once elapsed passes
            // 30000 the value goes negative and the countdown is hidden.
            long timeout = Config.StartTimeout - 
				(AppGlobalVariables.SmoothServerTick - BattleClient.Instance.StartBattleServerTick);
            
            if (BattleClient.Awaken)
            {
                // A retreat effect on the current ship means a retreat is under way, so the
                // in-progress view replaces the countdown.
                if (BattleInstance.Instance != null && BattleInstance.Instance.shipManager != null && BattleInstance.Instance.shipManager.CurrentShip != null && BattleInstance.Instance.shipManager.CurrentShip.HasEffect(EffectType.Retreat))
                {
                    _inProcessParent.gameObject.SetActive(true);
                }
                else
                {
                    _inProcessParent.gameObject.SetActive(false);

                    if (timeout < 0)
                    {
                        _timeoutParent.SetActive(false);
                    }
                    else
                    {
                        _timeoutParent.SetActive(true);
                        _timeoutLabel.text = timeout.ToMinutesSecondsMillisecondsString();
                    }
                }
            }
            else
            {
                // Before the client is awake, the timeout area is shown with an empty label.
                _timeoutParent.SetActive(true);
                _inProcessParent.gameObject.SetActive(false);
                _timeoutLabel.text = string.Empty;
            }
        }
    }

    public void RetreatClick()
    {
        BattleClient.SendRetreat();
        Close();
    }

    public void ActivateAndLeaveAutopilotClick()
    {
        BattleClient.ActivateAndLeave( null );
    }

    public void ButtonCancelClick()
    {
        Close();
    }

    void Close()
    {
        PopUpController.Instance.closePopup();
    }
}
