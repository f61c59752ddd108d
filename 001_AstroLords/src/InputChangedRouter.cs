/*
 * Relays OnInputChanged from the required UIInput as a SendMessage call to the target's named
 * method, if a target is set.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class InputChangedRouter : MonoBehaviour {
  public GameObject _target;
  public string _functionName;

  public void OnInputChanged() {
    if (_target != null) {
      _target.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
    }
  }
}
