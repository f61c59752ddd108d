/*
 * Oort map entry for a flying mission, identified only by mission id. The mission and its current
 * location are looked up from the current player on every read. CalcSourceAndDestination turns the
 * mission into two world positions taken from scene views of its source and target. Exploration
 * targets outside the radar fall back to a point computed from the target location. Equality is by
 * mission id.
 */
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Astrolords.Datatypes;
using static ListUtils;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortMissionModel : OortEntityModel, IUpdatableListItem
    {
        public readonly string MissionId;

        public OortMissionModel(string missionId) : base(Domain.OortCloud.OortEntityType.MISSION)
        {
            MissionId = missionId;
        }

        public override Base.IReadonlyOortLocationModel Coo
        {
            get { return Mission.CurrLocation; }
        }

        public override bool IsMultiplayerContent
        {
            get { return true; }
        }

        public MissionInfo Mission
        {
            // Looked up on each read rather than stored, so Coo and CalcSourceAndDestination see
            // the player's current mission list.
            get { return PlayerModel.CurrPlayer.Missions.getMissionById(MissionId); }
        }

        public bool CalcSourceAndDestination(out Vector3 source, out Vector3 destination)
        {
            // Both outputs start at zero. The result is false when the source view is missing,
            // when the mission is neither an asteroid-destination nor an exploration mission, or
            // when no destination is found. In the last case source may already be set.
            destination = Vector3.zero;
            source = Vector3.zero;
            MissionInfo mission = Mission;
            OortEntityView sourceView = OortView2.Instance.GetView(mission.FlightSourceUsername, mission.source.id);
            OortEntityView destinationView = null;
            if (sourceView == null)
            {
                return false;
            }
            source = sourceView.transform.position;
            var missionWithDestination = mission as MissionWithAsteroidDestination;
            var explorationMission = mission as ExplorationMissionInfo;
            bool isDestinationFinded = false;
            if (missionWithDestination != null)
            {
                destinationView = OortView2.Instance.GetView(missionWithDestination.DestinationAsteroid, mission.FlightDestinationUsername);
            }
            else if (explorationMission != null)
            {
                var sourceBase = PlayerModel.CurrPlayer.GetBaseModel(mission.source.id);
                if (sourceBase == null)
                {
                    return false;
                }

                // The exploration target is resolved through the source base's radar. A hex the
                // radar knows gives its explorable view; an unknown one falls back to
                // GeometryUtils.getSphereLocation for the target location, with 15 as its second
                // argument.
                var hex = sourceBase.Starbase.RadarContents.GetHexById(explorationMission.destination.id);
                if (hex != null)
                {
                    destinationView = OortView2.Instance.GetExplorableView(mission.source.id, hex.Id);
                }
                else
                {
                    destination = GeometryUtils.getSphereLocation(explorationMission.destination.location, 15);
                    isDestinationFinded  = true;
                }
            }
            else
            {
                return false;
            }
            // A known hex whose view is missing leaves isDestinationFinded false, so the method
            // returns false.
            if (destinationView != null)
            {
                destination = destinationView.transform.position;
                isDestinationFinded = true;
            }
            if (!isDestinationFinded)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return string.Format("[OortMissionEntity: mission id={0}]", MissionId);
        }

        public override bool Equals(object obj)
        {
            // Equal only to another mission model with the same mission id.
            var otherMission = obj as OortMissionModel;
            if (otherMission == null)
            {
                return false;
            }
            return otherMission.MissionId == MissionId;
        }

        public override void UpdateFrom(IUpdatableListItem updatedItem)
        {
            Debug.LogError("not implementeds");
        }
    }
}
