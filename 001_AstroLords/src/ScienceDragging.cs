/*
 * Turns the drop of a science item into a research request to the server. The cases are tested in
 * order: start learning, remove from the queue, start learning when nothing is studied, reorder
 * the queue, or add to the queue. Each request shows a waiting overlay that is hidden in the reply
 * callback, whether or not it succeeded.
 */
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.UI.Science;

using UnityEngine;
using System.Collections.Generic;

public class ScienceDragging : MonoBehaviour {

	[SerializeField]
	private ScienceViewPopup _view;
	[SerializeField]
	private DragDropContainer _inProgressDropTarget;
	[SerializeField]
	private List<DragDropContainer> _inQueueDropTargets;
	[SerializeField]
	private WaitingArrowWithBlackout _waiting;

    public void OnDropped(ScienceItemView itemView, DragDropContainer draggingTarget) {
	    // The view is refreshed first on every drop, including drops that send nothing.
	    _view.UpdateView();
		if (draggingTarget == _inProgressDropTarget && itemView.ShownScience.IsAvailable) {
            _waiting.ShowWaiting();
            ScienceService.instance.SendLearnScience(itemView.ShownScience.name, (success) => {
                _waiting.Hide();
            } );
            return;
		}
		// A null target means the item was dropped outside any container. For an item already
		// queued, that removes it.
		if (draggingTarget == null && itemView.ShownScience.IsInQueue) {	
            _waiting.ShowWaiting();
            ScienceService.instance.SendRemoveFromQueue(_view.GetIndInQueue(itemView), (success) => {
                _waiting.Hide();
			} );
			return;
        }
		// Gives the slot position among the queue targets, or -1 when the target is not a queue
		// slot.
		int index = _inQueueDropTargets.IndexOf(draggingTarget);
	    // With nothing being studied, a drop on any queue slot starts learning right away instead
	    // of queueing.
	    if (index != -1 && ScienceService.instance.Storage.studiedScience == null) {
            _waiting.ShowWaiting();
            ScienceService.instance.SendLearnScience(itemView.ShownScience.name, (success) => {
                _waiting.Hide();
            } );
            return;
        }
		if (index != -1) {
			if (itemView.ShownScience.IsAvailable || itemView.ShownScience.state == ScienceState.InQueue) {				
				List<string> queue = ScienceService.GetQueue();
				int currentIndex = _view.GetIndInQueue(itemView);
				bool contains = currentIndex != -1;
				if (contains) {
					if (currentIndex == index) {
						return;
					}
					if (currentIndex < index) {
                        // When an item moves later, the target slot is clamped to the last queue
                        // entry. Example: queue [A, B] with A dropped on slot 3 gives min(3, 1) =
                        // 1, and the swap yields [B, A].
                        index = Mathf.Min(index, queue.Count - 1);
					}
                    // The two entries are swapped and the whole reordered queue is sent.
                    string storedScience = queue[currentIndex];
                    queue[currentIndex] = queue[index];
                    queue[index] = storedScience;
                    _waiting.ShowWaiting();
                    ScienceService.instance.SendSetQueue(queue, (success) => {
                        _waiting.Hide();
                    } );
                }
                else
                {
                    _waiting.ShowWaiting();
                    ScienceService.instance.SendAddToQueue(itemView.ShownScience.name, (success) => {
                        _waiting.Hide();
                    } );
                }
			}
		}
	}
}
