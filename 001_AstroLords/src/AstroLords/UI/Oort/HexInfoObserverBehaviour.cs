/*
 * Shows or hides parts of the hex info panel whenever the radar sector data changes.
 * DataHasChanged sets the starbase info, sector items panel, auto exploration content and asteroid
 * details from the data. It then calls OnOortDistanceStateChanged, which reads the camera state
 * from OortView2.Instance and the current data through GetData, and toggles the objects and
 * left/right buttons that depend on zoom. Each change also rewrites the selected flag and index of
 * every item in the sector. The next/prev handlers pass straight to OortView2.Instance.
 */
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Requests;
using AstroLords.OortCloud;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    /// <summary>
    /// Отображает поля с информацией о гексе, в котором космоход
    /// </summary>
    public class HexInfoObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<RadarSectorInfo>
    {
        #region SerializeFields

        [SerializeField] private GameObject _content;

        [SerializeField] private GameObject[] _disabledZoomedObjects;

        [SerializeField] private GameObject[] _enabledZoomedObjects;

        [SerializeField] private GameObject _autoExplorationContent;

        [SerializeField] private BaseObserverBehaviour _obsAsteroidDetails;

        [SerializeField] private GameObject _sectorItemsPanel;

        [SerializeField] private bool _isShowedRadar;

        [SerializeField] private GameObject _starbaseInfoParent;

        #endregion

        #region NonSerial

        private UIDraggablePanel _draggablePanel;

        #endregion

        [SerializeField]
        private GameObject _leftRightButtonsParent;

        #region OnEnable / OnDisable

        public override void OnEnable()
        {
            base.OnEnable();

            // Cached here so DataHasChanged can reset it. If no UIDraggablePanel is found among
            // the children, that reset is skipped by its null check.
            _draggablePanel = _sectorItemsPanel.GetComponentInChildren<UIDraggablePanel>();
        }

        public override void OnDisable()
        {
            base.OnDisable();
        }

        #endregion

        protected override void DataHasChanged(string key, RadarSectorInfo data)
        {
            base.DataHasChanged(key, data);

            // Every step below reads OortView2.Instance, so nothing is toggled without it. The
            // base call above has already run.
            if (OortView2.Instance == null)
            {
                return;
            }

            _starbaseInfoParent.SetActive(data != null && data.selectedItem != null && data.selectedItem.ShouldShowStarbaseInfo);

            // True for null data or any id of 0 or more. For example, id -1 gives false, but null
            // data gives true.
            _isShowedRadar = data == null || data.id > -1;
            _sectorItemsPanel.SetActive(data != null);
            GameObjectUtils.setActive(_autoExplorationContent, _isShowedRadar && OortView2.Instance.SelectedAsteroid != null &&
                                                               OortView2.Instance.SelectedAsteroid.IsOwnAsteroid);

            // Null data returns here, so the item loop below never runs on a null sector.
            if (data == null)
            {
                GameObjectUtils.setActive(_content, false);
                return;
            }

            // An id of -1 hides the content, but the remaining steps still run.
            GameObjectUtils.setActive(_content, data.id > -1);
            GameObjectUtils.setActive(_obsAsteroidDetails.gameObject, data.selectedItem is AlienAsteroidInfo || data.selectedItem is SectorWithBaseEntity);
            // activeInHierarchy also needs every parent to be active. Otherwise the details are
            // not given the new data.
            if (_obsAsteroidDetails.gameObject.activeInHierarchy)
            {
                _obsAsteroidDetails.DataChanged(key, data);
            }

            // Runs after the details toggle above, so the zoom state can hide the details again.
            OnOortDistanceStateChanged();

            // re-assign selected flags for token sprites
            {
                int ind = 0;

                foreach (SectorEntity sectorEntity in data.items)
                {
                    sectorEntity.isSelected = sectorEntity.Equals(data.selectedItem);
                    // With index -1 every item gets -1. Otherwise items are numbered by position:
                    // 0, 1, 2.
                    sectorEntity.ind = data.index == -1 ? -1 : ind;
                    ind++;
                }
            }

            string subMenuPrefabName = OortUtils.hexSubPopUpByItem(data.selectedItem);
            subMenuPrefabName = (data.selectedItem != null
                                 && data.selectedItem.type == OortEntityType.USER_ASTEROID  && ScienceService.instance.isOwnNube)
                ? string.Empty
                : subMenuPrefabName;

            SetValueToListener(data, gameObject);

            // The scroll position is reset only when IsDataChanged is true and OnEnable found a
            // panel.
            if (IsDataChanged &&  _draggablePanel != null)
            {
                _draggablePanel.ResetPosition();
            }
        }

        public void OnOortDistanceStateChanged()
        {
            // This method is public and reads GetData, so it does nothing before the first data
            // arrives.
            if (GetData == null)
            {
                return;
            }

            OortCameraController.DistanceState state = OortView2.Instance.CameraState;
            bool zoom_mode = state == OortCameraController.DistanceState.Inspection;
            foreach (GameObject gameObject in _disabledZoomedObjects)
            {
                GameObjectUtils.setActive(gameObject, !zoom_mode);    
            }
            foreach (GameObject gameObject in _enabledZoomedObjects)
            {
                // These need both Inspection mode and at least two items. A hex with one item
                // keeps them hidden even when inspecting.
                GameObjectUtils.setActive(gameObject, zoom_mode && GetData.items.Count > 1);    
            }

            // Only these two item types let zoom control the details. For other items, the
            // visibility set in DataHasChanged stays.
            if (GetData.selectedItem is AlienAsteroidInfo || GetData.selectedItem is SectorWithBaseEntity)
            {
                GameObjectUtils.setActive(_obsAsteroidDetails.gameObject, zoom_mode);
            }

            _leftRightButtonsParent.SetActive(zoom_mode && GetData.items.Count > 1);
        }

        public void OnNextItemInHexSelected()
        {
            OortView2.Instance.OnNextItemInHexSelected();
        }

        public void OnPrevItemInHexSelected()
        {
            OortView2.Instance.OnPrevItemInHexSelected();
        }
    }
}
