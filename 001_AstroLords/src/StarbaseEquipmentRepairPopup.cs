/*
 * A popup that shows what it costs to repair one piece of starbase equipment and sends the repair
 * request. Show opens the popup prefab through PopUpController, then Init fills the credit,
 * mineral, energy, worker and time views from the equipment's repair requirements for the given
 * base. OnRepairPressed shows a waiting overlay while the request runs. A successful response
 * closes the popup, and a failed one leaves it open.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buildings.View;
using AstroLords.Player;
using UnityEngine;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

public class StarbaseEquipmentRepairPopup : MonoBehaviour {
  
  [SerializeField] private UISprite _ico;
  [SerializeField] private ResourceRequirementView _creditsRequired;
  [SerializeField] private ResourceRequirementView _mineralsRequired;
  [SerializeField] private ResourceRequirementView _energyRequired;
  [SerializeField] private ResourceRequirementView _workersRequired;
  [SerializeField] private RequirementView _timeRequired;
  [SerializeField] private WaitingArrowWithBlackout _repairWaiting;

  private IReadonlyStarbaseEquipmentModel _equipment;
  private long _baseId;

  /// <summary>
  /// Opening the popup through Show is what sets _equipment and _baseId, which OnRepairPressed
  /// relies on.
  /// </summary>
  public static void Show(IReadonlyStarbaseEquipmentModel equipment, long baseId) {
    var popup = PopUpController.Instance
                               .showPopUp("Hangar/RadarCannonsRepairPopup")
                               .GetComponent<StarbaseEquipmentRepairPopup>();
    popup.Init(equipment, baseId);
  }

  /// <summary>
  /// The base is looked up on each access from the player BaseView2 currently shows.
  /// </summary>
  private IReadonlyBaseModel ShownBase {
    get { return BaseView2.ShownPlayer.GetBaseModel(_baseId); }
  }

  private void Init(IReadonlyStarbaseEquipmentModel equipment, long baseId) {
    _baseId = baseId;
    _ico.spriteName = equipment.Ico;
    _equipment = equipment;
    _creditsRequired.UpdateResourceRequirement(EntityType.Credits, equipment.repairRequirementInfo.credits, baseId);
    _mineralsRequired.UpdateResourceRequirement(EntityType.Minerals, equipment.repairRequirementInfo.minerals, baseId);
    _energyRequired.UpdateResourceRequirement(EntityType.Energy, equipment.repairRequirementInfo.energy, baseId);
    _workersRequired.UpdateResourceRequirement(EntityType.Worker, equipment.repairRequirementInfo.workers, baseId);
    _timeRequired.UpdateRequirement(equipment.GetRepairDuration().ToDayHourMinutesSecondsString(), true, true);
  }

  public void OnClosePopupPressed() {
    PopUpController.Instance.closePopup();
  }

  public void OnRepairPressed() {
    _repairWaiting.ShowWaiting();
    // The first argument is true only when the equipment is a cannon model. The request uses
    // ShownBase.Id, the shown player's id, and the equipment's index.
    StarbaseController.SendRepairEqipment(_equipment is IReadonlyStarbaseCannonModel, ShownBase.Id, 
                                          BaseView2.ShownPlayer.Id, _equipment.index,
                                          (responseData, requestData) => {
                                            // The waiting overlay is hidden whether or not the
                                            // request succeeded.
                                            _repairWaiting.Hide();
                                            if (!responseData.GetSuccess()) {
                                              return;
                                            }
                                            PopUpController.Instance.closePopup();
                                          });
  }
}
