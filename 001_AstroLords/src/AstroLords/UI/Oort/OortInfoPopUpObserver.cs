/*
 * Puts a popup's model on display: each data change reparents the model under the container at
 * local origin and scale 1, moves it and its children to the GUI animation layer, and points the
 * viewport at the data's camera.
 */
using AstroLords.UI.Oort;
using UnityEngine;

namespace AstroLords.UI.Oort {
  public class OortInfoPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<OortInfoPopData> {
    [SerializeField]
    private Transform _modelContainer;
    [SerializeField]
    private UIViewport _viewport;

    public override void OnDisable() {
      base.OnDisable();
      GameObjectUtils.deleteChilds(_modelContainer);
      if (GetData == null) {
        return;
      }
      // Cleared after the container's children are deleted, so the data no longer refers to the
      // removed model.
      GetData.model = null;
    }

    protected override void DataHasChanged(string key, OortInfoPopData data) {
      base.DataHasChanged(key, data);
      SetValueToListener(data, gameObject);
      if (null == data.model) {
        return;
      }
      data.model.parent = _modelContainer;
      data.model.localPosition = Vector3.zero;
      GameObjectUtils.setScale(data.model, 1.0f);
      GameObjectUtils.setLayerRecursevly(data.model.gameObject, OortConstants.kGUIAnimLayer);
      _viewport.sourceCamera = data.camera;
    }
  }
}
