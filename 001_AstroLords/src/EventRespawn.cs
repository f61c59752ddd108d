/*
 * Brings a destroyed ship back at the server-given position and hull value. For the local player's
 * ship only, it then centers the camera on the ship and raises OnRespawn.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Player;
using Battle;
using Battle.BattleEvents;
using UnityEngine;

public class EventRespawn : BattleEvent
{
	[CommandDeserializable("shipId")]
	private readonly int _shipId;
	private readonly int _hp;
    private readonly Vector2 _position = Vector2.zero;

	public EventRespawn (CommandData data, long battleServerTime) : base (data, battleServerTime)
	{
		CommandDeserializer.Deserialize (this, data);
        // Position and hp are read directly, overwriting the field initializer; only the ship id
        // goes through CommandDeserializer.
        _position = data.GetVector2("position");
	    _hp = data.GetInt("hp");
	}

	public static event Action OnRespawn = null;

    public override void Execute()
    {
        var ship = Battle.BattleInstance.Instance.shipManager.GetDestroyedShipForRespawn(_shipId, true);
        
        // The assert reports a missing ship, and the respawn is skipped when none is found.
        AppUtils.Assert(ship != null, "Ship wasn't found! Id: " + _shipId + ", coords: " + _position);
        if (ship == null)
        {
            return;
        }
        // A zero hull value is refused with an error, and the ship stays destroyed.
        if (_hp == 0)
        {
            Debug.LogError("Respawn with 0 HP not allowed. Ship Id: " + _shipId);
            return;
        }
        ship.Respawn(_position, _hp);

        // The camera and subscribers react only to the local ship; respawns of other ships end
        // here.
        if (ship == null || Battle.BattleInstance.CurrentShip == null || ship.Id != Battle.BattleInstance.CurrentShip.Id)
		{
			return;
		}
		AstroLords.Battle.BattleCameraController.Instance.CenterCameraOn (ship.Position);
		if (OnRespawn != null)
		{
			OnRespawn ();
		}
	}
    public override string ToString()
    {
        return string.Format("EventRespawn: shipId {0}, coords {1}", _shipId, _position);
    }
    public override void ImmediateExecute ()
	{	
	}
}
