/*
 * Opens the respawn prompt for the local player. Outside replays, and only when the payload names
 * the current ship, it passes the "minibotCurrent" value to the general selected for the battle
 * through OnRespawn, then shows RespawnWindow.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Player;
using Battle;
using Battle.BattleEvents;
using UnityEngine;

public class EventAskForRespawn : BattleEvent
{
	[CommandDeserializable("shipId")]
	readonly int _shipId;

    [CommandDeserializable("minibotCurrent")]
    readonly int _currentMinibot;

	public EventAskForRespawn (CommandData data, long battleServerTime) : base (data, battleServerTime)
	{
		CommandDeserializer.Deserialize (this, data);
	}

	public override void Execute ()
	{
		if (BattleRepeatController.ReplayIsPlaying)
		{
			return ;
		}

		if (_shipId != BattleInstance.CurrentShip.Id)
		{
			return;
		}

        var lord = PlayerModel.CurrPlayer.GetGeneralById(BattleClient.CurrentGeneralIdForBattle);
        lord.OnRespawn(_currentMinibot);
		RespawnWindow.Show ();
	}

	public override void ImmediateExecute ()
	{	
	}
}
