/*
 * Shows portals deployed from a starbase, using the construction descriptions and shell id from
 * EventConstructionDeployed; Capture battles skip it entirely.
 */
using Battle;

namespace Battle.BattleEvents
{
    using System;

    using Astrolords.Datatypes;

    using Battle.Weapons;

    using UnityEngine;

    // portal from starbase deployed
    public class EventStarbasePortalDeployed : EventConstructionDeployed
    {
        public EventStarbasePortalDeployed(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
        }

        public static event Action OnStarbasePortalCreated;

        public override void Execute()
        {
            if (BattleInstance.Instance.Type == Assets.Scripts.Common.BattleType.Capture)
            {
                return;
            }

            foreach (ConstructionDescription c in _constructionDescriptions)
            {
                // Each portal reuses BlackHoleView with the starbase team and passes false for
                // isBlackHoleOrStarbasePortal. Its end time is long.MaxValue, so it never expires
                // by time.
                BlackHoleView.Create(
                        c.ConstructionId
                        , _shellId
                        , c.Pos
                        , c.Size
                        , long.MaxValue
                        , isBlackHoleOrStarbasePortal: false, team: BattleClient.Instance.StarbaseTeam);

                BattleClient.Instance.OnCreateStarbasePortal(c.Pos, c.Size);
            }
        }
    }
}
