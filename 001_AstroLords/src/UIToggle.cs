/*
 * Checkbox or radio button that shows its state by setting the check sprite's name to one of two
 * serialized frame names. Before Start, Set only records the state and the frame. Start sets
 * mChecked to the opposite of startsChecked and then calls Set, so startup always counts as a
 * change and fires onStateChange, the message to eventReceiver and the animation. In a radio
 * group, checking one toggle unchecks every other toggle with the same radioButtonRoot.
 */
using AnimationOrTween;
using UnityEngine;

/// <summary>
/// Checkbox or radio button that switches the sprite frame of its check sprite.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Toggle")]
public class UIToggle : MonoBehaviour
{
	static public UIToggle current;

	public UISprite checkSprite;
	public Animation checkAnimation;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;

	public delegate void OnStateChange(bool state);
	public OnStateChange onStateChange;

	[HideInInspector][SerializeField] bool option = false;

	[SerializeField]
	private string _checkedFrame = string.Empty;
	[SerializeField]
	private string _uncheckedFrame = string.Empty;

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
			// After Start, a toggle in a radio group with optionCanBeNone false ignores
			// unchecking, so clicking the checked button leaves it checked.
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
			// A set option flag is consumed once and makes the parent the radio root.
			if (radioButtonRoot == null) radioButtonRoot = mTrans.parent;
		}
	}

	/// <summary>
	/// Initial state should be applied on start.
	/// </summary>

	void Start ()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	/// <summary>
	/// Check or uncheck on click.
	/// </summary>

	public void OnClick () { if (enabled) isChecked = !isChecked; }

	/// <summary>
	/// Check or uncheck the object.
	/// </summary>

	void Set (bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			SetFrameChecked(state); 
		}
		else if (mChecked != state)
		{
			if (radioButtonRoot != null && state)
			{
				UIToggle[] cbs = radioButtonRoot.GetComponentsInChildren<UIToggle>(true);

				for (int i = 0, imax = cbs.Length; i < imax; ++i)
				{
					UIToggle cb = cbs[i];
					// GetComponentsInChildren(true) also returns inactive toggles; only those
					// sharing this exact root are cleared.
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
				// current lets the message receiver tell which toggle sent the call.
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
			checkSprite.spriteName = isChecked ? _checkedFrame : _uncheckedFrame;
		}
	}
}
