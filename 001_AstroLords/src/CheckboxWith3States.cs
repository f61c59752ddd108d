/*
 * Clickable checkbox with checked, unchecked and uncertain states. A click switches checked to
 * unchecked and any other state to checked, then sends the message named in _functionName to
 * _target. SetState and the Checked setter only update the sprites and send nothing. Awake applies
 * the default state only when no state was set earlier, so values assigned before Awake are kept.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CheckboxWith3States: MonoBehaviour {
	public enum States{Checked, Unchecked, Uncertain}
	
	[SerializeField] private UISprite _check;
	[SerializeField] private UISprite _uncertainCheck;
	[SerializeField] private States _defaultState;
	[SerializeField] private GameObject _target;
	[SerializeField] private string _functionName;
	
	private States _state;
	private bool _stateInited;
	
	public States State {
		get {
			return _state;
		}
	}
	
	void Awake() {
		if (!_stateInited) {
			SetState(_defaultState);
		}
	}
	
	public void OnClick() {
		if (State == States.Checked) {
			SetState(States.Unchecked);
		} else {
			SetState(States.Checked);
		}
		if (_target != null && !string.IsNullOrEmpty(_functionName)) {
			_target.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void SetState(States state) {
		_stateInited = true;
		_state = state;
		// The checked sprite is required here, while the uncertain sprite is optional and skipped
		// when unset.
		_check.gameObject.SetActive(_state == States.Checked);
		if (_uncertainCheck != null) {
			_uncertainCheck.gameObject.SetActive(_state == States.Uncertain);
		}
	}

	public bool Checked {
		get {return State == States.Checked;}
		set {
			if (value) {
				SetState(States.Checked);
			} else {
				SetState(States.Unchecked);
			}
		}
	}
}
