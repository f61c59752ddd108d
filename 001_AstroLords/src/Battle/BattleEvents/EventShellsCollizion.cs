/*
 * Plays a shell-collision effect at a point sent by the server. The constructor reads integer x
 * and y into a Vector3 with z 0, and Execute places a pooled effect there and raises
 * OnShellsCollided.
 */
namespace Battle.BattleEvents
{
    using System;

    using Astrolords.Datatypes;

    using Battle.Weapons;

    using UnityEngine;

    public class EventShellsCollizion : BattleEvent
    {
        private Vector3 _pos;

        public EventShellsCollizion(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandData posData = data.GetCommandData("position");
            _pos = Vector3.zero;
            _pos.x = posData.GetInt("x");
            _pos.y = posData.GetInt("y");
        }

        public static event Action OnShellsCollided;

        public override void Execute()
        {
            // A new effect is taken from BattleResourceContainer on every Execute and only
            // positioned here.
            PoolItem view = BattleResourceContainer.Instance.CreateShellsCollizionEffect();
            view.transform.position = _pos;
            if (OnShellsCollided != null)
            {
                OnShellsCollided();
            }
        }
    }
}
