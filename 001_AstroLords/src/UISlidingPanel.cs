using System;
using UnityEngine;

/// <summary>
/// Provides sliding in/out support for panels
/// </summary>
[RequireComponent(typeof(TweenPosition))]
public class UISlidingPanel : MonoBehaviour
{
	#region Enums

	/// <summary>
	/// Sliding panel state
	/// </summary>
	public enum State
	{
		Shown,
		Hidden,
		/// <summary>
		/// Moving blocks both Show and Hide until the tween finishes, so repeated clicks during a
		/// slide do nothing.
		/// </summary>
		Moving
	}

	#endregion Enums

	#region Events

	public event Action onShown;

	public event Action onHidden;

	#endregion Events

	#region Fields

	/// <summary>
	/// Button, responsible for switching panel states
	/// </summary>
	[SerializeField]
	private UIEventListener _buttonSlide;

	/// <summary>
	/// Tweener for sliding
	/// </summary>
	private TweenPosition _slideTweener;

	/// <summary>
	/// State of sliding panel
	/// </summary>
	[SerializeField]
	private State _state = State.Shown;

	/// <summary>
	/// Start position of shown panel
	/// </summary>
	[SerializeField]
	private Vector3 _shownPosition = Vector3.zero;

	/// <summary>
	/// End position of hidden panel
	/// </summary>
	[SerializeField]
	private Vector3 _hiddenPosition = Vector3.zero;

	/// <summary>
	/// Scale of switch button, when panel is shown
	/// </summary>
	[SerializeField]
	private Vector3 _shownButtonScale = Vector3.one;

	/// <summary>
	/// Scale of switch button, when panel is hidden
	/// </summary>
	[SerializeField]
	private Vector3 _hiddenButtonScale = Vector3.one;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Gets the state.
	/// </summary>
	public State state
	{
		get { return _state; }
	}

	#endregion Properties

	#region Unity messages

	/// <summary>
	/// Init all component
	/// </summary>
	private void Awake()
	{
		//init components
		_slideTweener = GetComponent<TweenPosition>();
		// These tween settings replace whatever is set on the TweenPosition in the inspector.
		_slideTweener.method = UITweener.Method.EaseOut;
		_slideTweener.duration = 0.2f;

		//init start position and button scale
		switch (_state)
		{
			case State.Hidden:
				transform.localPosition = _hiddenPosition;
				_buttonSlide.transform.localScale = _hiddenButtonScale;
				break;
			case State.Shown:
				transform.localPosition = _shownPosition;
				_buttonSlide.transform.localScale = _shownButtonScale;
				break;
			default:
				// The state serialized in the inspector must be Shown or Hidden; starting in
				// Moving throws here.
				throw new InvalidOperationException("state");
		}
		
		//reset tweener
		_slideTweener.Reset();

		//create handler for sliding
		_buttonSlide.onClick += go =>
			{
				switch (_state)
				{
					case State.Shown:
						Hide();
						break;
					case State.Hidden:
						Show();
						break;
					default:
						Debug.LogWarning("Invalid current panel state");
						break;
				}
			};
	}

	#endregion Unity messages

	#region Private methods

	/// <summary>
	/// Starts the sliding by tweener
	/// </summary>
	/// <param name="from">Position, from which sliding begins</param>
	/// <param name="to">Position, where sliding ends</param>
	private void StartSliding(Vector3 from, Vector3 to)
	{
		// The state is set to Moving before the tween starts; only the onFinished handler leaves
		// Moving.
		_state = State.Moving;
		_slideTweener.from = from;
		_slideTweener.to = to;
		// Reset followed by Play(true) always runs forward from the new from-value, even when the
		// previous slide went the other way.
		_slideTweener.Reset();
		_slideTweener.Play(true);
	}

	#endregion Private methods

	#region Public methods

	/// <summary>
	/// Shows the panel
	/// </summary>
	public void Show()
	{
		if (_state == State.Shown || _state == State.Moving)
			return;

		//set action for showed state
		_slideTweener.onFinished = tween =>
			{
				// The button scale changes only after the slide ends, not when it begins.
				_buttonSlide.transform.localScale = _shownButtonScale;
				_state = State.Shown;

				if (onShown != null)
				{
					onShown();
				}
			};

		//start sliding
		StartSliding(_hiddenPosition, _shownPosition);
	}

	/// <summary>
	/// Hides the panel
	/// </summary>
	public void Hide()
	{
		if (_state == State.Hidden || _state == State.Moving)
			return;

		//set action for hidden state
		_slideTweener.onFinished = tween =>
			{
				_buttonSlide.transform.localScale = _hiddenButtonScale;
				_state = State.Hidden;

				if (onHidden != null)
				{
					onHidden();
				}
			};

		//start sliding
		StartSliding(_shownPosition, _hiddenPosition);
	}

	#endregion Public methods
}
