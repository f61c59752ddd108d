// Stands in for the UI kit's slider: a plain stand-in that keeps the slider's value (snapped to its
// steps when it has them), sizes its foreground to it, and tells onValueChange when the value changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>
	/// The part that shows the value: its width (or fill) follows the value.
	/// </summary>
	public Transform foreground;

	/// <summary>
	/// The size of the foreground at the full value; at first the foreground's scale.
	/// </summary>
	public Vector2 fullSize = Vector2.zero;

	/// <summary>
	/// How many values the slider can take, from 0 to 1 evenly; 0 or 1 lets it take any.
	/// </summary>
	public int numberOfSteps = 0;
	public OnValueChange onValueChange;

	[SerializeField] float rawValue = 1f;
	bool mInitDone = false;

	/// <summary>
	/// The value, from 0 to 1.
	/// </summary>
	public float sliderValue
	{
		get { return Snap(rawValue); }
		set { Set(value, false); }
	}

	/// <summary>
	/// Which step the slider is on, from 0 to one less than the number of steps.
	/// </summary>
	public int IntValue()
	{
		return numberOfSteps > 1 ? Mathf.RoundToInt(sliderValue * (numberOfSteps - 1)) : Mathf.RoundToInt(sliderValue);
	}

	public void SetIntValue(int step)
	{
		sliderValue = numberOfSteps > 1 ? step / (float)(numberOfSteps - 1) : step;
	}

	float Snap(float val)
	{
		val = Mathf.Clamp01(val);
		if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
		return val;
	}

	void Init()
	{
		mInitDone = true;
		if (foreground != null && fullSize == Vector2.zero) fullSize = foreground.localScale;
	}

	/// <summary>
	/// Takes the full size again from the foreground (when it is not set) and applies and tells the
	/// value.
	/// </summary>
	public void ForceInit()
	{
		Init();
		Set(rawValue, true);
	}

	/// <summary>
	/// Applies and tells the value even though it did not change.
	/// </summary>
	public void ForceUpdate()
	{
		Set(rawValue, true);
	}

	void Start()
	{
		Init();
		Set(rawValue, true);
	}

	void Set(float input, bool force)
	{
		if (!mInitDone) Init();
		float before = sliderValue;
		rawValue = Mathf.Clamp01(input);
		float val = sliderValue;
		if (!force && val == before) return;

		if (foreground != null)
		{
			UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
			if (filled != null)
			{
				filled.fillAmount = val;
			}
			else if (fullSize.x > 0f)
			{
				Vector3 scale = foreground.localScale;
				scale.x = fullSize.x * val;
				foreground.localScale = scale;
			}
		}
		if (onValueChange != null) onValueChange(val);
	}
}
