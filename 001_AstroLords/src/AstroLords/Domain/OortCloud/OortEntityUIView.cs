/*
 * Shows one Oort entity in a panel with a title, an icon and one of three sub-panels, picked by
 * the model's type: the asteroid view for an asteroid that has an owner, the exploration view for
 * explorable or explored entities, or a scrollable description. The view observes its model, and
 * Show moves that registration whenever the model is swapped. When a selection highlight is
 * assigned, it also observes OortModel2's selected hex and selected item, so that the highlight
 * follows SelectedItemInHex. A static field holds the one instance that lives on the details
 * popup. ShowDetails creates it once popups are ready, reuses it, or closes popups when given
 * null. The header and close handlers move OortView2's selection and camera state.
 */
using System;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;
using UnityEngine;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Services;
using AstroLords.Domain.Missions;

namespace AstroLords.Domain.OortCloud
{
    public class OortEntityUIView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Model being shown. Show unregisters this view from the previous model before storing the
        /// new one, so changes to an old model stop redrawing the panel.
        /// </summary>
        private OortEntityModel _model;

        [SerializeField] private UISprite _ico;
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _titleOrName;

        [SerializeField] private OortAsteroidUIView _asteroidView;
        [SerializeField] private OortExplorableUIView _explorableView;

        [SerializeField] private GameObject _otherObjectParent;
        [SerializeField] private UIDraggablePanel _otherObjectDescriptionDraggable;
        [SerializeField] private UILabel _otherObjectDescription;

        /// <summary>
        /// Active only in the description branch, and only when the model is an OortAsteroidModel,
        /// which can reach that branch only with an empty OwnerName.
        /// </summary>
        [SerializeField] private GameObject _captureEmptyButtonParent;

        /// <summary>
        /// Optional highlight. When it is null, this view never subscribes to selection changes and
        /// UpdateSelection does nothing.
        /// </summary>
        [SerializeField] private GameObject _selectionParent;

        /// <summary>
        /// The OortModel2 instance that EnableSelection registered with. It is kept so that
        /// DisableSelection unregisters from that same instance.
        /// </summary>
        private AstroLords.OortCloud.OortModel2 _observable;

        /// <summary>
        /// Shared by every instance. It points at the instance shown inside the details popup and
        /// is null while no popup is open.
        /// </summary>
        private static OortEntityUIView _openedDetailsWindow;
        
        

        /// <summary>
        /// Every notification, whether from the model or from OortModel2's selection, triggers a
        /// full redraw. The data argument is not used.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            UpdateView();
        }

        public void Show(OortEntityModel model)
        {
            if (_model != null)
            {
                _model.RemoveObserver(this);
            }
            _model = model;
            if (_model != null)
            {
                _model.AddObserver(this);
            }
            UpdateView();
        }

        private void OnEnable()
        {
            if (_model != null)
            {
                _model.AddObserver(this);
            }
            EnableSelection();
        }
        private void OnDisable()
        {
            if (_model != null)
            {
                _model.RemoveObserver(this);
            }
            DisableSelection();

            // Only the popup instance clears the shared reference. Disabling an ordinary list row
            // leaves the open popup registered.
            if (_openedDetailsWindow == this)
            {
                _openedDetailsWindow = null;
            }
        }

        /// <summary>
        /// An "owned asteroid" means an OortAsteroidModel with a non-empty OwnerName. For example,
        /// an asteroid whose OwnerName is "" falls into the else branch and gets the description
        /// block and the capture button.
        /// </summary>
        private void UpdateView()
        {
            if (_model is OortAsteroidModel && !string.IsNullOrEmpty(((OortAsteroidModel)_model).OwnerName))
            {
                if (_title != null)
                {
                    // For owned asteroids the two labels differ: the base name goes in the title
                    // and the owner's name in the second label. The other branch puts Title in
                    // both.
                    _title.text = ((OortAsteroidModel)_model).BaseModel.name;
                }
                if (_titleOrName != null)
                {
                    _titleOrName.text = ((OortAsteroidModel)_model).OwnerName;
                }
                if (_asteroidView != null)
                {
                    _asteroidView.gameObject.SetActive(true);
                    _asteroidView.UpdateView((OortAsteroidModel)_model);
                }
                if (_explorableView != null)
                {
                    _explorableView.gameObject.SetActive(false);
                }
                if (_otherObjectParent != null)
                {
                    _otherObjectParent.SetActive(false);
                }
            }
            else
            {
                if (_title != null)
                {
                    _title.text = _model.Title;
                }
                if (_titleOrName != null)
                {
                    _titleOrName.text = _model.Title;
                }
                if (_asteroidView != null)
                {
                    _asteroidView.gameObject.SetActive(false);
                }

                // Both explorable and already explored entities use the exploration view. The
                // model is passed on as OortRadarAnchoredModel through an `as` cast.
                if (_model is OortExplorableModel || _model is OortExploredEntity)
                {
                    if (_explorableView != null)
                    {
                        _explorableView.gameObject.SetActive(true);
                        _explorableView.UpdateView(_model as OortRadarAnchoredModel);
                    }
                    if (_otherObjectParent != null)
                    {
                        _otherObjectParent.SetActive(false);
                    }
                }
                else
                {
                    if (_explorableView != null)
                    {
                        _explorableView.gameObject.SetActive(false);
                    }
                    if (_otherObjectParent != null)
                    {
                        _otherObjectParent.SetActive(true);
                    }
                    if (_otherObjectDescription != null)
                    {
                        _otherObjectDescription.text = _model.Description;
                    }
                    if (_otherObjectDescriptionDraggable != null)
                    {
                        // The scroll position is reset on the next frame rather than immediately
                        // after the new text is assigned.
                        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
                            {
                                _otherObjectDescriptionDraggable.ResetPosition();
                            });
                    }
                    if (_captureEmptyButtonParent != null)
                    {
                        _captureEmptyButtonParent.SetActive(_model as OortAsteroidModel != null);
                    }
                }
            }
            if (_ico != null)
            {
                _ico.spriteName = _model.Ico;
            }
            // The highlight is refreshed on every redraw, so it also reacts to selection
            // notifications that arrive through UpdateData.
            UpdateSelection();
        }

        /// <summary>
        /// If OortView2 has a scene view for this model, the matching slot in its hex is selected
        /// (when the index is not -1) and the details popup opens. Otherwise the camera pulls back
        /// to the Oort distance.
        /// </summary>
        public void OnHeaderClick()
        {
            OortEntityView entView = OortView2.Instance.GetView(_model);
            if (entView != null)
            {
                int hexInd;
                int ind;
                OortView2.Instance.GetHexIndAndIndInHexByObj(entView, out hexInd, out ind);
                if (ind != -1)
                {
                    OortView2.Instance.SetSelectedItemInHex(ind);
                }
                ShowDetails(_model);
            }
            else
            {
                OortView2.Instance.SetCameraState(OortCameraController.DistanceState.Oort);
            }
        }

        public void OnCaptureEmptyPressed()
        {
            // The model is cast to OortAsteroidModel. The mission is sent from the base currently
            // shown in BaseView2, with the asteroid's BaseModel as the target.
            SendMissionWithCaptainsPopup.Show(MissionType.CAPTURE_EMPTY_ASTEROID, BaseView2.ShownBaseId, ((OortAsteroidModel)_model).BaseModel, null);
        }

        private void EnableSelection()
        {
            if (_selectionParent == null)
            {
                return;
            }
            // Registers for both the selected-hex and the selected-item-in-hex notifications, and
            // each of them reaches UpdateData.
            _observable = OortModel2.Instance;
            _observable.AddSelectedHexObserver(this);
            _observable.AddSelectedItemInHexObserver(this);
        }

        private void DisableSelection()
        {
            if (_selectionParent == null)
            {
                return;
            }
            if (_observable != null)
            {
                _observable.RemoveSelectedHexObserver(this);
                _observable.RemoveSelectedItemInHexObserver(this);
            }
        }

        private void UpdateSelection()
        {
            if (_selectionParent == null)
            {
                return;
            }
            // Compares by reference against the item currently selected in the hex.
            bool selected = OortModel2.Instance.SelectedItemInHex == _model;
            _selectionParent.SetActive(selected);
        }
        
        
        /// <summary>
        /// Model of the popup instance, or null when no details popup is open.
        /// SelectedOortObjectsView reads it to decide whether a redraw should update the popup.
        /// </summary>
        public static OortEntityModel OpenedWindowModel
        {
            get { return _openedDetailsWindow != null ? _openedDetailsWindow._model : null; }
        }

        /// <summary>
        /// A non-null model opens the popup or reuses the open one. Null closes all popups, but
        /// only if a details window is open.
        /// </summary>
        public static void ShowDetails(OortEntityModel model)
        {
            if (model != null)
            {
                if (_openedDetailsWindow == null)
                {
                    GameController.Instance.WaitForPopupsInitedAndCall(() =>
                        {
                            // The check is repeated inside the callback because another
                            // ShowDetails call may have created the popup before this deferred
                            // callback ran. This prevents a second popup instance.
                            if (_openedDetailsWindow != null)
                            {
                                return;
                            }
                            GameObject popup = PopUpController.Instance.showPopUp("OortCloud/OortEntityDetailsPopup");
                            _openedDetailsWindow = popup.GetComponent<OortEntityUIView>();
                            // Show registers the popup instance as an observer of the model, so
                            // the popup redraws itself afterwards.
                            _openedDetailsWindow.Show(model);
                        }
                    );
                }
                else
                {
                    _openedDetailsWindow.Show(model);
                }
            }
            else
            {
                if (_openedDetailsWindow != null)
                {
                    PopUpController.Instance.closeAllPopups();
                }
            }
        }

        /// <summary>
        /// If the selected radar contains this model, selection returns to the shown base at Radar
        /// distance. Otherwise the camera goes to Oort distance. The popup is closed in both cases.
        /// </summary>
        public void OnClosePressed()
        {
            if (OortView2.Instance.SelectedRadarContains(_model))
            {
                OortView2.Instance.SetSelectedObject(OortView2.Instance.ShownBaseView, OortCameraController.DistanceState.Radar);
            }
            else
            {
                OortView2.Instance.SetCameraState(OortCameraController.DistanceState.Oort);
            }
            PopUpController.Instance.closePopup();
        }
    }
}
