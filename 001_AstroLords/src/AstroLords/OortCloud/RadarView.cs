/*
 * Builds and refreshes the radar grid around one of the player's bases on the Oort sphere. Show
 * picks that base's radar model and subscribes to it and to the player's missions; every
 * notification from either reruns UpdateHexesContents. That refresh first rebuilds the hex views
 * when their count or the base location no longer match, placing a backdrop and one pooled or
 * instantiated RadarHexView per hex. It then passes each hex its model, selection and exploration
 * state. Hide, which also runs on disable, returns the views to the pool or destroys them and
 * drops both subscriptions.
 */
using Astrolords.Domain.Struct;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Observers;
using AstroLords.Base;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Services.Protocol;
using AstroLords.Services;
using AstroLords.Domain.Missions;
using AstroLords.OortCloud;
using AstroLords.Services.Exceptions;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.OortCloud
{
    public class RadarView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Backdrop scale per unit of radar radius; UpdateHexes multiplies it by the radius plus
        /// one half.
        /// </summary>
        private const float _backOneHexSize = 0.011f;
        private RadarModel _observedModel;
        private MissionsModel _observedMissions;

        [SerializeField]
        RadarHexView _itemPrefab;
        [SerializeField]
        Transform _back;
        List<RadarHexView> _hexes = new List<RadarHexView>();

        void IObserver.UpdateData(IObservable data)
        {
            UpdateHexesContents();
        }

        public bool IsShown { get; private set; }

        public RadarModel Model { get { return _observedModel; } }

        public void Show(long baseId)
        {
            // Showing the base that is already shown does nothing, so repeated calls keep the
            // existing views and subscriptions.
            if (_observedModel != null && 
                _observedModel.BaseId == baseId)
                return;

            if (OortHighlightManager.Instance != null)
                OortHighlightManager.Instance.UnhighlightLocation();

            // The template object itself stays hidden; only its copies are shown.
            _itemPrefab.gameObject.SetActive(false);
            // Switching bases tears down the previous base's views and subscriptions before the
            // new ones are made.
            if (_observedModel != null)
                Hide();
            _observedModel = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase.RadarContents;
            _observedModel.AddObserver(this);
            _observedMissions = PlayerModel.CurrPlayer.Missions;
            _observedMissions.AddObserver(this);
            IsShown = true;
            UpdateHexesContents();
        }

        void OnDisable()
        {
            Hide();
        }

        public void Hide()
        {
            IsShown = false;

            // Views are removed from the end of the list. Each goes back to the pool only when
            // pooling is on, no scene change is under way and a pool exists; otherwise it is
            // destroyed.
            while (_hexes.Count > 0)
            {
                if (OortView2.Instance.UsePool && !Scene.IsSceneChanging && Pool.Instance != null)
                {
                    Pool.Instance.Push(_hexes[_hexes.Count-1]);
                }
                else
                    Destroy(_hexes[_hexes.Count-1].gameObject);

                _hexes.RemoveAt(_hexes.Count-1);
            }
            
            if(_observedModel != null)
                _observedModel.RemoveObserver(this);
            _observedModel = null;
            if (_observedMissions != null)
                _observedMissions.RemoveObserver(this);
            _observedMissions = null;
            _back.gameObject.SetActive(false);
        }

        private void UpdateHexesIfNeeded()
        {
            // Skips the check while nothing is observed or while the base is no longer in the
            // current player's model.
            if (_observedModel == null ||
                PlayerModel.CurrPlayer == null ||
                PlayerModel.CurrPlayer.GetBaseModel(_observedModel.BaseId) == null)
                return;

            // Rebuilds when no location has been placed yet, when the view count differs from the
            // model's hex count, or when the base location differs from the one the grid was
            // placed at.
            if(ShownLocation == null || _hexes.Count != _observedModel.HexesCount ||
                !ShownLocation.Equals(PlayerModel.CurrPlayer.GetBaseModel(_observedModel.BaseId).Location))
                UpdateHexes();
        }

        public int HexesCount
        {
            get { return _hexes.Count; }
        }


        public AstroLords.Base.IReadonlyOortLocationModel ShownLocation { get; private set; }

        private void UpdateHexes()
        {
            OortAsteroidView aView = OortView2.Instance.GetView(PlayerModel.CurrPlayerName, _observedModel.BaseId) as OortAsteroidView;
            AstroLords.Base.IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(_observedModel.BaseId);
            // The shown location comes from the base's asteroid view; UpdateHexesIfNeeded compares
            // against it later.
            ShownLocation = aView.Location;
            // The backdrop sits at the location's point on a sphere of radius 14.9 and faces the
            // origin. The cross products give a tangent used as the up direction, so the backdrop
            // and all hexes share one orientation.
            var hexCenter = GeometryUtils.getSphereLocation(ShownLocation, 14.9f);
            var tangentUp = Vector3.Cross(hexCenter, Vector3.up);
            var tangentRight = Vector3.Cross(tangentUp, hexCenter);
            _back.gameObject.SetActive(true);
            _back.position = hexCenter;
            _back.LookAt(Vector3.zero, tangentRight);
            // Radar radius 2 gives a scale of 0.011 × 2.5 = 0.0275 on each axis.
            _back.localScale = Vector3.one * (_backOneHexSize * (baseModel.Starbase.RadarRadius + 0.5f));
            // Surplus views are destroyed outright here rather than returned to the pool. Missing
            // views are taken from the pool or instantiated, then parented under this object at
            // unit scale.
            if (_hexes.Count > _observedModel.HexesCount)
            {
                do
                {
                    Destroy(_hexes[_hexes.Count-1].gameObject);
                    _hexes.RemoveAt(_hexes.Count-1);
                } while (_hexes.Count > _observedModel.HexesCount);
            }
            else
            {
                while (_hexes.Count < _observedModel.HexesCount)
                {
                    RadarHexView instance;
                    if (OortView2.Instance.UsePool)
                    {
                        instance = Pool.Instance.Pop(_itemPrefab) as RadarHexView;
                    }
                    else
                        instance = Instantiate(_itemPrefab) as RadarHexView;
                    instance.transform.parent = transform;
                    instance.transform.localScale = Vector3.one;
                    _hexes.Add(instance);
                }
            }
            // Every hex, reused or new, is repositioned by its index, so a base that moved gets
            // its whole grid moved.
            for (int i = 0; i < _observedModel.HexesCount; i++)
            {
                _hexes[i].transform.position = GeometryUtils.GetRadarHexCenterCoo(ShownLocation ,i);
                _hexes[i].transform.LookAt(Vector3.zero, tangentRight);
                _hexes[i].gameObject.SetActive(true);
            }
            // A selected index left beyond the new hex count is reset to the first hex.
            if (OortModel2.Instance.SelectedHexInd >= _hexes.Count)
                OortModel2.Instance.SetSelectedHexInd(0, 0, false);
        }

        public Vector3 GetHexCenter(int index)
        {
            // Returns Vector3.zero when no view exists at that index.
            RadarHexView hex = GetHexView(index);
            if (hex != null)
                return hex.transform.position;
            return Vector3.zero;
        }

        public RadarHexView GetHexView(int index)
        {
            if (index < _hexes.Count)
                return _hexes[index];
            return null;
        }

        public void UpdateHexesContents()
        {
            if (!IsShown) return;
            if(_observedModel == null)
                return;

            UpdateHexesIfNeeded();

            // Each hex view gets the hex at the same index. It is also told whether it is the
            // selected index and whether an active exploration mission targets that hex and is
            // still moving to its destination.
            for (int i = 0; i < _observedModel.HexesCount; i++)
            {
                RadarModel.Hex model = _observedModel.GetHexByInd(i);
                if (_hexes == null || _hexes.Count <= i || i < 0)
                    Debug.Log("hi");
                ExplorationMissionInfo mission = PlayerModel.CurrPlayer.Missions.GetActiveExplorationByTargetHex(model.Id);
                _hexes[i].UpdateView(model, OortModel2.Instance.SelectedHexInd == i, 
                        mission != null && mission.isMovingToDestination);
            }
            OortView2.Instance.UpdateSelectedSectorUI();
        }

        public void OnSelectedHexChanged(int hexInd)
        {
            // The refresh runs first, so the new selection is drawn before any request is sent.
            UpdateHexesContents();
            if (_observedModel == null)
                return;

            RadarModel.Hex hex = OortModel2.Instance.SelectedHex;
            // An inspect request goes out only for a hex that is neither inspected nor under
            // inspection, so reselecting such a hex does not send it again.
            if (hex != null && hex.Inspected == false &&
                hex.IsInspecting == false)
                OortController2.SendInspectSector(_observedModel.BaseId, hex.Id, null);
        }

        public static long GetDelayedInspectionRandomEndTime()
        {
            // Unity's integer Random.Range excludes its upper bound, so server tick 10000 yields
            // an end time from 10500 to 14999.
            return AppGlobalVariables.ServerTick + UnityEngine.Random.Range(500, 5000);
        }
    }
}
