using UnityEngine;

namespace AstroLords.UI
{
	/// <summary>
	/// One item of a DynamicContentUIPanel, spawned and removed by its IDynamicContentView.
	/// </summary>
	public class DynamicContentItem : MonoBehaviour
	{
	}
}
