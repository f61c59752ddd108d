/*
 * Binds a checkbox to the shared Oort base filter flags. A data change ticks the box when every
 * listened flag is set or the filter is All. A user click is forwarded together with this
 * observer, so the receiver can read listenFlags and isChecked.
 */
using AstroLords.UI;
using UnityEngine;

[RequireComponent(typeof(UICheckbox))]
public class OortFilterObserver : BaseDataTypeObserverBehaviour<FilterOortBasesFlags> {

  [SerializeField]
  FilterOortBasesFlags[] _listenFlags;
  private UICheckbox _checkbox;

  public override void Init() {
    // Fetched before base.Init so the checkbox exists if initialisation already delivers data.
    _checkbox = GetComponent<UICheckbox>();
    base.Init();
    _checkbox.eventReceiver = gameObject;
    _checkbox.functionName = "OnFilterChange";
  }

  public override void Dealloc() {
    _checkbox.eventReceiver = null;
    _checkbox = null;
    base.Dealloc();
  }

  public FilterOortBasesFlags[] listenFlags {
    get {
      return _listenFlags;
    }
  }

  public bool isChecked {
    get {
      return _checkbox.isChecked;
    }
  }

  protected override void DataHasChanged(string key, FilterOortBasesFlags data) {
    // The receiver is detached while the box is ticked, so the programmatic change is not routed
    // back through OnFilterChange.
    _checkbox.eventReceiver = null;
    bool isFlagProcessed = true;
    // Every listened flag must be present, and an empty array leaves this true. With Ally and
    // Enemy listened and only Ally set, the box ends up unchecked.
    foreach (FilterOortBasesFlags flag in _listenFlags) {
      isFlagProcessed = isFlagProcessed && (data & flag) != 0;
    }
    _checkbox.isChecked = isFlagProcessed || data == FilterOortBasesFlags.All;
    _checkbox.eventReceiver = gameObject;
    base.DataHasChanged(key, data);
  }

  void OnFilterChange(bool isChecked) {
    AppFacade.UiSendMessageReceiver.SendMessage(_checkbox.functionName, this);
  }
}
