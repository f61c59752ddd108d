/*
 * Lists the Oort entities currently selected and keeps the details popup in step with them. The
 * list holds every item of the selected hex, or only the selected object when no hex is selected.
 * It redraws on OortModel2's selected-hex and selected-item notifications and on camera state
 * changes, and it is hidden at Oort distance. While enabled, the instance is reachable through the
 * static Instance.
 */
using AstroLords.Observers;
using System.Collections.Generic;
using AstroLords.OortCloud;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
    public class SelectedOortObjectsView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Set in OnEnable and cleared in OnDisable, so it is null whenever no list is enabled.
        /// </summary>
        public static SelectedOortObjectsView Instance {get; private set;}

        private OortModel2 _observedModel;
        private int _shownInd;
        
        [SerializeField] private GameObject _parent;
        [SerializeField] private GameObject _sectorIndParent;
        [SerializeField] private UILabel _sectorInd;
        [SerializeField] private UIGrid _itemsGrid;
        [SerializeField] private UITable _itemsTable;
        [SerializeField] private UIDraggablePanel _itemsPanel;
        [SerializeField] private OortEntityUIView _itemPrefab;

        /// <summary>
        /// Reused row views, grown or shrunk to the item count by AppUtils.AdjustViewsCount.
        /// </summary>
        private List<OortEntityUIView> _shownItems = new List<OortEntityUIView>();
        
        /// <summary>
        /// Rebuilt on every redraw. Its previous count decides whether the scroll panel is reset.
        /// </summary>
        private List<OortEntityModel> _selectedItems = new List<OortEntityModel>();
        
        void IObserver.UpdateData(IObservable data)
        {
            UpdateView();
        }

        private void OnEnable()
        {
            Instance = this;
            _observedModel = OortModel2.Instance;
            _observedModel.AddSelectedHexObserver(this);
            _observedModel.AddSelectedItemInHexObserver(this);
            OortCameraController.OnCameraStateChanged += OnCameraStateChanged;
            if (_itemPrefab != null)
            {
                // The template row is deactivated.
                _itemPrefab.gameObject.SetActive(false);
            }
        }
        
        private void OnDisable()
        {
            _observedModel.RemoveSelectedHexObserver(this);
            _observedModel.RemoveSelectedItemInHexObserver(this);
            _observedModel = null;
            OortCameraController.OnCameraStateChanged -= OnCameraStateChanged;
            Instance = null;        }

        private void OnCameraStateChanged(OortCameraController.DistanceState prevState, OortEntityView selectedObj, OortCameraController.DistanceState nextState)
        {
            // Only real state changes react. Going to Oort hides the rows and passes null to
            // ShowDetails. Any other state shows the rows and redraws. Inspection also opens
            // details for the selected object.
            if (prevState != nextState)
            {
                if (nextState == OortCameraController.DistanceState.Oort)
                {
                    if (_itemsGrid != null)
                    {
                        _itemsGrid.gameObject.SetActive(false);
                    }
                    if (_itemsTable != null)
                    {
                        _itemsTable.gameObject.SetActive(false);
                    }
                    OortEntityUIView.ShowDetails(null);
                }
                else
                {
                    if (_itemsGrid != null)
                    {
                        _itemsGrid.gameObject.SetActive(true);
                    }
                    if (_itemsTable != null)
                    {
                        _itemsTable.gameObject.SetActive(true);
                    }
                    UpdateView();
                }
                if (nextState == OortCameraController.DistanceState.Inspection)
                {
                    OortEntityUIView.ShowDetails(selectedObj.Model);
                }
            }
        }

        private IRepositionable ItemsParent
        {
            // The table is used when it is assigned; otherwise the grid is used.
            get { return _itemsTable == null ? (IRepositionable)_itemsGrid : _itemsTable; }
        }
        
        public void UpdateView()
        {
            bool show = OortView2.Instance.CameraState != OortCameraController.DistanceState.Oort;
            _parent.SetActive(show);
            if (!show)
            {
                return;
            }
            // This runs after _parent has already been activated, so outside the "oortCloud" scene
            // the panel stays visible without being refreshed.
            if (OortModel2.Instance == null || Scene.CurrentSceneName != "oortCloud")
            {
                return;
            }

            _shownInd = OortModel2.Instance.SelectedHexInd;
            int prevItemsCount = _selectedItems.Count;
            _selectedItems.Clear();
            // Captured before the rows are reshown. Only a popup that was already open gets
            // updated at the end, so a redraw never opens a new popup.
            OortEntityModel preOpenedWindowModel = OortEntityUIView.OpenedWindowModel; 
            OortEntityModel itemInDetailsWindow;
            // -1 means no hex is selected. In that case the list falls back to the object selected
            // in OortView2.
            if (OortModel2.Instance.SelectedHexInd != -1)
            {
                RadarModel.Hex hex = OortModel2.Instance.SelectedHex;
                if (hex != null)
                {
                    foreach (OortEntityModel item in hex.Items)
                    {
                        _selectedItems.Add(item);
                    }   
                }
                itemInDetailsWindow = OortModel2.Instance.SelectedItemInHex;
            }
            else
            {
                itemInDetailsWindow = null;
                if (OortView2.Instance.SelectedObject != null && OortView2.Instance.SelectedObject.Model != null)
                {
                    _selectedItems.Add(OortView2.Instance.SelectedObject.Model);
                    itemInDetailsWindow = OortView2.Instance.SelectedObject.Model;
                }
            }
            _sectorIndParent.SetActive(OortModel2.Instance.SelectedHexInd != -1);
            _sectorInd.text = OortModel2.Instance.SelectedHexInd.ToString();
            AppUtils.AdjustViewsCount(_shownItems, ItemsParent.GetGameObject(), _itemPrefab, _selectedItems.Count, true);
            for (int i = 0; i < _selectedItems.Count; i++)
            {
                _shownItems[i].Show(_selectedItems[i]);
            }
            MonoBehaviourInstance.RepositionAfterSmallDelay(ItemsParent);

            // Scroll resets only when the number of items changes, so a redraw over the same items
            // keeps its scroll position.
            if (_itemsPanel != null && _selectedItems.Count != prevItemsCount)
            {
                _itemsPanel.ResetPosition();
            }

            // At Oort distance the target becomes null, so an open popup is closed.
            if (OortView2.Instance.DistanceState == OortCameraController.DistanceState.Oort)
            {
                itemInDetailsWindow = null;
            }
            if (preOpenedWindowModel != null)
            {
                OortEntityUIView.ShowDetails(itemInDetailsWindow);   
            }
        }

        public void OnPrevSectorPressed()
        {
            OortView2.Instance.OnPrevHexPressed();
        }

        public void OnNextSectorPressed()
        {
            OortView2.Instance.OnNextHexPressed();
        }
    }
}
