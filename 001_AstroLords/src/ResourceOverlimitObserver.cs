/*
 * Colours a transported amount red when it exceeds the destination base's storage for the
 * resource's category, and white otherwise. Each data change reads the transportation entry for
 * the configured entity type. It rewrites the colour format of the label's observer only when the
 * state flips.
 */
using AstroLords.UI.Base.Domain;
using AstroLords.UI.Base.Views;
using AstroLords.Player;
using AstroLords.Base;
using UnityEngine;
using Object = UnityEngine.Object;

public class ResourceOverlimitObserver : BaseDataTypeObserverBehaviour<TransportationPopUpData> {
  [SerializeField]
  private EntityType _type = EntityType.None;

  [SerializeField]
  private UILabel _label;
  private LabelObserverBehaviour _labelObserver;

  private bool _isEnough = true;

  [SerializeField]
  private const string ENOUGH_COLOR_CODE = "FFFFFF";
  [SerializeField]
  private const string NOT_ENOUGH_COLOR_CODE = "FF0000";

  public override void Init() {
    base.Init();
    if (_label != null) {
      _labelObserver = _label.GetComponent<LabelObserverBehaviour>();
    }
  }

  protected override void DataHasChanged(string key, TransportationPopUpData data) {
    TransportationData transportationData = data.GetTransportationDataByEntityType(_type);
    if (transportationData == null) {
      return;
    }
    int maxQuantity = 0;
    IReadonlyBaseModel destinationBaseModel = BaseView2.ShownPlayer.GetBaseModel(data.CurrentDestinationBase.Id);
    // A capacity of -1 leaves maxQuantity at 0, so any positive quantity counts as over the limit.
    if (destinationBaseModel.GetStorageCapacity(Entity.EntityTypeToCategory(_type)) != -1) {
      maxQuantity = destinationBaseModel.GetStorageCapacity(Entity.EntityTypeToCategory(_type));
    }

    // Wraps the label's own {0} placeholder in colour markup, giving "[FF0000]{0}[-]". With a
    // capacity of 100, a quantity of 120 turns red, and dropping back to 100 restores white.
    if (transportationData.currentDestinationQuantity > maxQuantity && _isEnough && _labelObserver != null) {
      _labelObserver.Format = string.Format("[{0}]{1}[-]", NOT_ENOUGH_COLOR_CODE, "{0}");
      _isEnough = false;      
    }

    if (transportationData.currentDestinationQuantity <= maxQuantity && !_isEnough) {
      _labelObserver.Format = string.Format("[{0}]{1}[-]", ENOUGH_COLOR_CODE, "{0}");
      _isEnough = true;
    }
  }
}
