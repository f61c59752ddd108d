/*
 * Connects a science item's drag component to the shared drop handler and allows dragging only for
 * available sciences.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.UI.Science;

using UnityEngine;

public class ScienceItemDragging : MonoBehaviour {

	[SerializeField]
	private ScienceDragging _root;
	[SerializeField]
	private ScienceItemView _view;
	[SerializeField]
	private DragDropItem _draggable;
    private Transform _parent;

	private void Awake() {
		_draggable.OnDrop += OnDropped;
	}

	private void OnDestroy() {
		_draggable.OnDrop -= OnDropped;
	}
	
	public void UpdateView(ScienceInfo scienceInfo) {
		// The drag component and this behaviour are both enabled from the same flag, so OnDropped
		// ignores drops from unavailable items.
		_draggable.enabled = enabled = scienceInfo.IsAvailable;
		// The parent is remembered here, so UpdateView must run before a drop for the parent to be
		// restored.
		_parent = transform.parent;
	}

	private void OnDropped(DragDropContainer draggingTarget) {
		if (!enabled) {
			return;
		}
		// The item goes back to its remembered parent, and NGUI is told its parent changed, before
		// the drop is handled.
		transform.parent = _parent;
        NGUITools.MarkParentAsChanged(gameObject);
		_root.OnDropped(_view, draggingTarget);
	}
}
