using UnityEngine;

/// <summary>
/// Controller for dynamic tooltip
/// </summary>
public class UITooltiper : MonoSingleton<UITooltiper>
{
	#region Fields

	/// <summary>
	/// The UI camera
	/// </summary>
	[SerializeField]
	private Camera _uiCamera;

	/// <summary>
	/// The tooltip
	/// </summary>
	[SerializeField]
	private UILabel _label;

	/// <summary>
	/// Our transform
	/// </summary>
	private Transform _transform;

	#endregion Fields

	#region Unity messages

	/// <summary>
	/// Sets default value
	/// </summary>
	private void Start()
	{
		_transform = transform;
		// Hiding deactivates this object, so Update stops running and the position only follows
		// the mouse again after Show.
		Hide();
	}

	/// <summary>
	/// Sets position the same as mouse cursor
	/// </summary>
	private void Update()
	{
		// The screen point keeps z from the mouse position, so the world point is taken at that
		// depth in front of the UI camera.
		_transform.position = _uiCamera.ScreenToWorldPoint(AstroInput.mousePosition);
	}

	#endregion Unity messages

	#region Public methods

	/// <summary>
	/// Shows tooltip with specified text
	/// </summary>
	/// <param name="text">The text to display</param>
	public void Show(string text)
	{
		_label.text = text;
		// The text is set before activation so the label never shows stale text for a frame.
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the tooltip
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	#endregion Public methods
}
