/*
 * Draws a mission in flight. Every frame the LOD is placed along the straight segment between the
 * mission's source and destination according to FlightProgress, and a line is drawn from the
 * departure end to the current position. When the mission is not moving toward its destination,
 * the segment is walked in reverse, from destination back to source.
 */
using System;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortMissionLodView : OortEntityLodView
    {
        [SerializeField]
        private LineRenderer _trajectory;

        [SerializeField]
        private float _distancePerEdge;

        private OortMissionModel _missionModel;
        private int _vertexCount;

        public override void Show(OortEntityModel model, Action onPressed)
        {
            base.Show(model, onPressed);
            _missionModel = model as OortMissionModel;
            AppUtils.Assert(_missionModel != null, "model should  be OortMissionEntity");

            UpdatePos();
        }

        public override void Hide()
        {
            base.Hide();
        }

        private void UpdatePos()
        {
            Vector3 start, end;
            // If source and destination cannot be computed, the previous position and line are
            // kept.
            if (!_missionModel.CalcSourceAndDestination(out start, out end))
                return;
            var moving = _missionModel.Mission.isMovingToDestination;
            Vector3 from = moving ? start : end;
            Vector3 to   = moving ? end   : start;
            // Sets a minimum progress so the icon sits at least 0.1 units from its departure
            // point. For example, with a length of 2 the offset is 0.05, so a progress of 0.01 is
            // raised to 0.05, placing it 0.1 units along.
            var offset = 0.1f / (from - to).magnitude;
            transform.position = Vector3.Lerp(from, to, Mathf.Max(offset, _missionModel.Mission.FlightProgress));

            SetLine(from, transform.position);
        }

        private void SetLine(Vector3 start, Vector3 end)
        {
            Vector3 delta = end - start;
            var dist = delta.magnitude;
            // Vertex count follows the line length, with at least 2. For example, a length of 1
            // with 0.3 per edge gives ceil(3.33) = 4. The renderer is resized only when the count
            // changes.
            int newVertexCount = Mathf.Max(2, Mathf.CeilToInt(dist / _distancePerEdge));
            if (_vertexCount != newVertexCount)
            {
                _vertexCount = newVertexCount;
                _trajectory.SetVertexCount(_vertexCount);
            }
            for (int i = 0; i < newVertexCount; ++i)
            {
                // Vertices run evenly from the current position at index 0 back to the departure
                // point at the last index. With 4 vertices they sit at end, end − delta/3, end −
                // 2·delta/3 and start.
                _trajectory.SetPosition(i, end - delta * i / (newVertexCount - 1));
            }
        }
        
        void Update()
        {
            // Positions are not updated while the scene is changing.
            if (Scene.IsSceneChanging)
                return;
            
            UpdatePos();
        }

        void UpdateDebug()
        {
            if (!(_missionModel.Mission is ExplorationMissionInfo))
            {
                return;
            }

            var mission = (ExplorationMissionInfo) _missionModel.Mission;

            Vector3 destPoint = GeometryUtils.getSphereLocation(mission.destination.location, 14.9f);
            Vector3 standPoint = GeometryUtils.GetRadarHexCenterCoo(
                PlayerModel.CurrPlayer.GetBaseModel(mission.source.id).Location,
                mission.destination.GetSectorIndex());
        }
    }
}
