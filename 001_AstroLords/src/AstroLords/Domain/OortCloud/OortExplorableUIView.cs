/*
 * Fills the exploration panel of a radar-anchored entity. It looks for the player's exploration
 * mission that runs from the radar-owning base to the entity, derives a status from it, and shows
 * the send button, the pilots sent and lost, and the item found in the mission result. While
 * enabled it observes the player's mission list and redraws with the last model on each change.
 * When the shown base's radar no longer contains the model, it closes the popup and selects either
 * the explored item in that hex or the base itself.
 */
using System;
using AstroLords.Domain.Missions;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
    public class OortExplorableUIView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// The chosen value is passed as the argument of the OORT_EXPLORABLE_STATUS_{0}_TITLE
        /// localization format.
        /// </summary>
        private enum ExplorationStatus
        {
            NotExplored,
            ExplorationMovingForward,
            ExplorationMovingBackward,
            Explored
        }

        [SerializeField] private UILabel _description;
        [SerializeField] private UIDraggablePanel _descriptionDraggable;
        [SerializeField] private GameObject _sendButton;
        [SerializeField] private UILabel _status;
        [SerializeField] private GameObject _sentParent;
        [SerializeField] private UILabel _sentCount;
        [SerializeField] private GameObject _lostParent;
        [SerializeField] private UILabel _lostCount;
        [SerializeField] private GameObject _foundNormalParent;
        [SerializeField] private UISprite _foundNormalIco;
        [SerializeField] private UILabel _foundNormalCount;
        [SerializeField] private GameObject _foundCardParent;
        [SerializeField] private StorageSlotView _foundCard;
        [SerializeField] private GameObject _foundNothingParent;

        /// <summary>
        /// Last model given to UpdateView. Mission notifications that arrive before the first call
        /// are ignored.
        /// </summary>
        private OortRadarAnchoredModel _model;

        void IObserver.UpdateData(IObservable data)
        {
            if (_model != null)
            {
                UpdateView(_model);
            }
        }

        private void OnEnable()
        {
            // Registered only while enabled, so mission changes redraw the panel only while it is
            // visible.
            PlayerModel.CurrPlayer.Missions.AddObserver(this);
        }

        private void OnDisable()
        {
            PlayerModel.CurrPlayer.Missions.RemoveObserver(this);
        }

        public void UpdateView(OortRadarAnchoredModel model)
        {
            _model = model;
            ExplorationMissionInfo mission = null;
            long baseId = OortView2.Instance.RadarOwningBaseId;
            foreach (MissionInfo missionInfo in PlayerModel.CurrPlayer.Missions.getMissions)
            {
                ExplorationMissionInfo explorationMission = missionInfo as ExplorationMissionInfo;
                // A mission counts only when it is an exploration mission, its source is the
                // radar-owning base, its destination is this entity's anchor, and it is not
                // canceled.
                if (explorationMission == null || explorationMission.source.id != baseId || explorationMission.destination.id != model.Anchor.Id || explorationMission.canceled)
                {
                    continue;
                }
                // The first matching mission is kept unless it has failed, in which case the next
                // match replaces it. Example: [failed F, active A, finished D] gives F, then A,
                // and D is skipped. If every match has failed, the last one wins.
                if (mission == null || mission.IsFailed)
                {
                    mission = explorationMission;
                }
            }
            _description.text = model.Description;
            if (_descriptionDraggable != null)
            {
                MonoBehaviourInstance.ExecuteAtNextFrame(() =>
                    {
                        _descriptionDraggable.ResetPosition();
                    });
            }

            // No mission gives NotExplored for OortExplorableModel and Explored otherwise; a
            // mission gives a moving status by direction, and Explored once it has returned.
            ExplorationStatus statusModel = ExplorationStatus.NotExplored;
            if (mission == null)
            {
                if (model is OortExplorableModel)
                {
                    statusModel = ExplorationStatus.NotExplored;
                }
                else
                {
                    statusModel = ExplorationStatus.Explored;
                }
            }
            else if (mission.isMovingToDestination)
            {
                statusModel = ExplorationStatus.ExplorationMovingForward;
            }
            else if (mission.isReturning)
            {
                statusModel = ExplorationStatus.ExplorationMovingBackward;
            }
            else
            {
                statusModel = ExplorationStatus.Explored;
            }
            _status.text = AstroLordsLocalization.getFormat("OORT_EXPLORABLE_STATUS_{0}_TITLE", statusModel);

            // NotExplored happens only when there is no mission and the model is an
            // OortExplorableModel, so only then can a mission be sent.
            _sendButton.SetActive(statusModel == ExplorationStatus.NotExplored);
            if (mission == null)
            {
                _sentParent.SetActive(false);
                _lostParent.SetActive(false);
                _foundNormalParent.SetActive(false);
                _foundCardParent.SetActive(false);
                _foundNothingParent.SetActive(false);
                // Without a mission, every result block is hidden and the method returns before
                // the radar check at the end.
                return;
            }
            else
            {
                _sentParent.SetActive(true);
                _sentCount.text = mission.pilots.ToString();
                // While the mission has no result yet, only the sent count is shown.
                _lostParent.SetActive(mission.result != null);
                if (mission.result == null)
                {
                    _foundCardParent.SetActive(false);
                    _foundNormalParent.SetActive(false);
                    _foundNothingParent.SetActive(false);
                }
                else
                {
                    // A result that holds any Surprise entity is shown as a card, not as a
                    // resource count.
                    bool isSurprise = mission.result.resources != null && mission.result.resources.GetQuantityInEntityType(EntityType.Surprise) > 0;
                    // Example: 10 pilots sent and 7 remaining gives 3 lost.
                    _lostCount.text = (mission.pilots - mission.result.remainingPilots).ToString();
                    _foundNothingParent.SetActive(mission.result.type == OortEntityType.NOTHING);
                    _foundCardParent.SetActive(((mission.result.Identifiables != null && mission.result.Identifiables.Count > 0) || isSurprise));
                    // activeSelf reflects the flag set on the previous line. A surprise takes
                    // priority over the first identifiable when choosing the lot.
                    if (_foundCardParent.activeSelf)
                    {
                        ShopLot lot;
                        if (!isSurprise)
                            lot = new ShopCardLot(mission.result.Identifiables[0], false);
                        else
                            lot = new ShopCountableLot(EntityType.Surprise, 1, false);

                        _foundCard.Init(lot, false, null, null);
                    }
                    // The normal block shows resources only when there is no surprise. It is also
                    // shown for alien and empty asteroid results.
                    _foundNormalParent.SetActive((mission.result.resources != null && mission.result.resources.Quantities.Count > 0 && !isSurprise)
                        || mission.result.type == OortEntityType.ALIEN_ASTEROID || mission.result.type == OortEntityType.EMPTY_ASTEROID);
                    // The asteroid result types take priority over resources for the icon and the
                    // label.
                    if (mission.result.type == OortEntityType.ALIEN_ASTEROID)
                    {
                        _foundNormalIco.spriteName = AtlasManager.GetBaseIconPicName(BasesConfig.BaseType.ALIEN);
                        _foundNormalCount.text = DiplomacyService.GetBaseTitle(mission.result.AlienName);
                    }
                    else if (mission.result.type == OortEntityType.EMPTY_ASTEROID)
                    {
                        _foundNormalIco.spriteName = AtlasManager.GetBaseIconPicName(BasesConfig.BaseType.EMPTY);
                        _foundNormalCount.text = CaptureEmptyAsteroidInfo.LocalizedEmptyAsteroidName;
                    }
                    else if (mission.result.resources != null)
                    {
                        EntityType entType = mission.result.resources.ReturnQuantityTypeIfOneKey();
                        int quantity = mission.result.resources.ReturnQuantityIfOneKey();
                        _foundNormalIco.spriteName = AtlasManager.GetEntityPicName(entType);
                        _foundNormalCount.text = quantity.ToString();
                    }
                }
            }
            //if it is base radar found unexplored object, select it
            if (BaseView2.ShownBase != null && BaseView2.ShownBase.Starbase != null && !BaseView2.ShownBase.Starbase.RadarContents.Contains(_model))
            {
                // The radar hex is looked up by the anchor's id, and its explored item, if any,
                // becomes the target. The popup is closed before the selection moves.
                RadarModel.Hex hex = BaseView2.ShownBase.Starbase.RadarContents.GetHexById(_model.Anchor.Id);
                OortExploredEntity oortEntity = null;
                if (hex != null)
                {
                    oortEntity = hex.GetExploredItem();
                }
                PopUpController.Instance.closePopup();
                if (oortEntity == null)
                {
                    OortView2.Instance.SetSelectedObject(OortView2.Instance.GetView(BaseView2.ShownBase.Owner.Name, BaseView2.ShownBase.Id), OortCameraController.DistanceState.Radar);
                }
                else
                {
                    // With an explored item, the camera goes to Inspection distance on that item.
                    // Otherwise it returns to the shown base at Radar distance.
                    OortView2.Instance.SetSelectedObject(OortView2.Instance.GetView(oortEntity), OortCameraController.DistanceState.Inspection);
                }
            }
        }

        public void OnSendPressed()
        {
            // Uses the same base id and anchor id that UpdateView uses to match missions.
            SendMissionWithCyborgsPopup.ShowSendExplorers(OortView2.Instance.RadarOwningBaseId, _model.Anchor.Id);
        }
    }
}
