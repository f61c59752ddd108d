/*
 * Forwards press and release as a SendMessage call carrying the pressed state to the target's
 * named method.
 */
using UnityEngine;

public class PressRouter : MonoBehaviour {
  [SerializeField]
  private GameObject _target;
  [SerializeField]
  private string _functionName;

  public void OnPress(bool isPressed) {
    if (_target != null) {
      _target.SendMessage(_functionName, isPressed, SendMessageOptions.DontRequireReceiver);
    }
  }
}
