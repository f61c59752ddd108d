// Stands in for the UI kit's drag-panel contents: a plain stand-in that ties a piece of content to the
// scrolled panel that drags it (the nearest one above, when none is set). It reads no dragging.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}
}
