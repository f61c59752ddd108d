/*
 * Forwards OnClick as a SendMessage call to the target's named method, optionally passing this
 * object along. Nothing happens without a target, and a target that lacks the method is ignored.
 */
using UnityEngine;

public class ClickRouter : MonoBehaviour {
  [SerializeField]
  private GameObject _target;
  [SerializeField]
  private string _functionName;
  [SerializeField]
  private bool _includeSender;

  public void OnClick() {
    if (_target != null) {
      if (_includeSender) {
        _target.SendMessage(_functionName, gameObject, SendMessageOptions.DontRequireReceiver);
      } else {
        _target.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
      }
    }
  }
}
