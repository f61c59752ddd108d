/*
 * Checkbox or radio button that shows its state by tinting the check sprite with one of two
 * serialized colors, white when checked and grey by default when not. Awake applies the starting
 * tint and, if the hidden option flag is set, makes the parent the radio root. Start sets mChecked
 * to the opposite of startsChecked before calling Set, so startup always counts as a change and
 * notifies listeners.
 */
using AnimationOrTween;
using UnityEngine;

/// <summary>
/// Checkbox or radio button that switches the color of its check sprite.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Toggle")]
public class UIToggleColor : MonoBehaviour
{
	static public UIToggleColor current;

	public UISprite checkSprite;
	public Animation checkAnimation;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;

	public delegate void OnStateChange(bool state);
	public OnStateChange onStateChange;

	[SerializeField]
	[HideInInspector]
	private bool option = false;

	[SerializeField]
	private Color _checkedColor = Color.white;
	[SerializeField]
	private Color _uncheckedColor = new Color(0.7450981f, 0.7450981f, 0.7450981f, 1f);

	public bool mChecked = false;
	public bool startsChecked = true;
	public string functionName = "OnActivate";

	bool mStarted = false;
	Transform mTrans;

	/// <summary>
	/// Whether the checkbox is checked
	/// </summary>

	public bool isChecked
	{
		get
		{
			return mChecked;
		}

		set
		{
			// Unchecking is dropped after Start when the toggle is in a radio group and
			// optionCanBeNone is false, so one option always stays checked.
			if (radioButtonRoot == null || value || optionCanBeNone || !mStarted)
				Set(value);
		}
	}

	/// <summary>
	/// Initialize the transform.
	/// </summary>

	void Awake()
	{
		mTrans = transform;
		SetFrameChecked(startsChecked);
		if (option)
		{
			option = false;
			if (radioButtonRoot == null) radioButtonRoot = mTrans.parent;
		}
	}

	/// <summary>
	/// Initial state should be applied on start.
	/// </summary>

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	/// <summary>
	/// Check or uncheck on click.
	/// </summary>

	public void OnClick() { if (enabled) isChecked = !isChecked; }

	/// <summary>
	/// Check or uncheck the object.
	/// </summary>

	void Set(bool state)
	{
		// Before Start only the state and tint are stored, with no callbacks, so values set from
		// the inspector or code early on become the startup state.
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			SetFrameChecked(state);
		}
		else if (mChecked != state)
		{
			// Only checking clears the group, and only toggles with this same root, inactive ones
			// included; each cleared toggle runs its own notifications.
			if (radioButtonRoot != null && state)
			{
				UIToggleColor[] cbs = radioButtonRoot.GetComponentsInChildren<UIToggleColor>(true);

				for (int i = 0, imax = cbs.Length; i < imax; ++i)
				{
					UIToggleColor cb = cbs[i];
					if (cb != this && cb.radioButtonRoot == radioButtonRoot)
						cb.Set(false);
				}
			}

			mChecked = state;
			SetFrameChecked(state);

			if (onStateChange != null)
			{
				onStateChange(mChecked);
			}

			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				// current is set just before the message so the receiver can tell which toggle
				// changed.
				current = this;
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			}

			if (checkAnimation != null)
			{
				ActiveAnimation.Play(checkAnimation, state ? Direction.Forward : Direction.Reverse);
			}
		}
	}

	private void SetFrameChecked(bool isChecked)
	{
		if (checkSprite != null)
		{
			checkSprite.color = isChecked ?  _checkedColor : _uncheckedColor;
		}
	}
}
