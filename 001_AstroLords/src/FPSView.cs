using UnityEngine;

/// <summary>
/// Shows the rounded frame rate on this object's UILabel, writing the text only when the rounded
/// value changes, and toggles the label on or off with P.
/// </summary>
public class FPSView : MonoBehaviour
{
	protected UILabel _label;

	protected string _shownFPSText;
	/// <summary>
	/// Starting at -1 makes the first Update write the text for any non-negative rate.
	/// </summary>
	protected int _shownFPS = -1;

	void Start()
	{
		_label = GetComponent<UILabel>();
		_label.enabled = true;
	}

	public virtual void Update()
	{
		if (AstroInput.GetKeyDown(KeyCode.P))
		{
			_label.enabled = !_label.enabled;
		}
		var fps = Mathf.RoundToInt(SettingsController.FPS);
		
		if (fps != _shownFPS)
		{
			_shownFPSText = string.Format("{0:0} fps", SettingsController.FPS);
			_label.text = _shownFPSText;
			_shownFPS = fps;
		}
	}
	
}
