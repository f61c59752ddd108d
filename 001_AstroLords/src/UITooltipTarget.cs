using UnityEngine;

/// <summary>
/// Provides showing tooltip, if cursor over object
/// </summary>
public class UITooltipTarget : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// The tooltip text
	/// </summary>
	[SerializeField]
	private string _tooltipText = string.Empty;

	#endregion Fields

	#region NGUI messages

	/// <summary>
	/// Raises the tooltip event.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	private void OnTooltip(bool show)
	{
		// NGUI sends true on hover and false when the cursor leaves; all targets share the one
		// tooltip instance.
		if (show)
			UITooltiper.Instance.Show(_tooltipText);
		else
			UITooltiper.Instance.Hide();
	}

	#endregion NGUI messages
}
