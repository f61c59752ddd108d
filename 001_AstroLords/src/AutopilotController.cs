using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Battle;

public class AutopilotController
{
    public static bool _autopilotOn;
    public static bool AutoShootingOn;

    /// <summary>
    /// Presets flagged OnlyAutopilot force this to true whatever the stored flag says; the preset
    /// name must exist in the config dictionary or the lookup throws.
    /// </summary>
    public static bool AutopilotOn
    {
        get
        {
            if (BattleInstance.Instance != null && !string.IsNullOrEmpty(BattleInstance.Instance.PresetName) && BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName].OnlyAutopilot)
            {
                return true;
            }
            return _autopilotOn;
        }
        set
        {
            _autopilotOn = value;
        }
    }

    public static void Init()
    {
        AutopilotOn = false;
        AutoShootingOn = false;
    }

    public static void SetAutoShootingEnabled(bool enabled, NetworkCommands.SendToServerResponseDelegate onResponse)
    {
        var command = new CommandData(ServerCommand.EnableAutoShooting);
        // During a replay no battle id is sent.
        if (!BattleRepeatController.ReplayIsPlaying)
        {
            command.SetString("battleId", BattleClient.EnteredBattleId);
        }
        command.SetBool("enabled", enabled);
        NetworkCommandsProcessor.SendToServer(command, onResponse);
    }

	public static void SetAutopilotEnabled(bool enabled, NetworkCommands.SendToServerResponseDelegate onResponse)
    {
        var battleId = BattleRepeatController.ReplayIsPlaying ? string.Empty : BattleClient.EnteredBattleId;
	    if (enabled)
	    {
		    NetworkCommandsProcessor.Instance.SendActivateAutopilot(ShipManager.ControlledShipId, battleId, OnAutoPilotChanged, onResponse);
	    }
	    else
	    {
		    NetworkCommandsProcessor.Instance.SendDeActivateAutopilot(ShipManager.ControlledShipId, battleId, OnAutoPilotChanged, onResponse);
	    }
	}

    public static void OnAutoPilotChanged(CommandData responseData, CommandData requestData)
    {
        // The on/off state comes from the command id of the request, not from the response.
        bool enabled = requestData.GetInt("cmd") == (int) ServerCommand.PilotActivate;
        if (NetworkCommandsProcessor.GetError(responseData) == string.Empty)
        {
	        OnAutopilotEnabledResponse(enabled);
        }
        else
        {
	        PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
        }
		BattleGUIView.UpdateAutoPilotView();
	}
    /// <summary>
    /// Autopilot and auto-fire are mutually exclusive: enabling one clears the other.
    /// </summary>
    public static void OnAutopilotEnabledResponse(bool enabled)
    {
        AutopilotOn = enabled;
        if (enabled)
        {
            AutoShootingOn = false;
        }
		BattleGUIView.UpdateAutoPilotView();
    }

	public static void OnAutoShootingEnabledResponse(bool enabled)
    {
        AutoShootingOn = enabled;
        if (enabled)
        {
            AutopilotOn = false;
        }
        BattleGUIView.UpdateAutoShootingView();
    }
}
