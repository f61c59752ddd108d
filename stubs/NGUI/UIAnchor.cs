// Stands in for the UI kit's anchor and stretch: plain stand-ins that keep the widget they are placed or
// sized by. Nothing is drawn, so they move and size nothing.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public UIWidget widgetContainer;
}

public class UIStretch : MonoBehaviour
{
	public UIWidget widgetContainer;

	/// <summary>
	/// The size as parts of the container's.
	/// </summary>
	public Vector2 relativeSize = Vector2.one;
}
