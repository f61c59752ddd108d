/*
 * Forwards reposition events from an optional table and grid to a named method on a target. The
 * message goes out at once or, when _nextFrame is set, on the next frame. Handlers are attached on
 * enable and detached on disable, so no message is sent while the object is inactive.
 */
using UnityEngine;

public class TableRepositionRouter : MonoBehaviour {
  [SerializeField]
  private UITable _table;
  [SerializeField]
  private UIGrid _grid;
  [SerializeField]
  private bool _nextFrame;


  [SerializeField]
  private GameObject _target;
  [SerializeField]
  private string _functionName;

  private void OnEnable() {
    if (_table != null) {
      _table.onReposition += OnReposition;
    }
    if (_grid != null) {
      _grid.onReposition += OnReposition;
    }
  }

  private void OnDisable() {
    if (_table != null) {
      _table.onReposition -= OnReposition;
    }
    if (_grid != null) {
      _grid.onReposition -= OnReposition;
    }
  }

  void OnReposition() {
    if (_nextFrame) {
      MonoBehaviourInstance.ExecuteAtNextFrame(Send);
    } else {
      Send();
    }
  }

  void Send() {
    if (_target != null) {
      _target.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
    }
  }
}
