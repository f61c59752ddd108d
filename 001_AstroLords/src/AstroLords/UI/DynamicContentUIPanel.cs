using UnityEngine;

namespace AstroLords.UI
{
	/// <summary>
	/// A scrolled list whose items are spawned and removed at its ends by the IDynamicContentView on
	/// the same object, so that only the part of a long list near the visible window exists.
	/// </summary>
	public class DynamicContentUIPanel : MonoBehaviour
	{
		/// <summary>
		/// Removes every item the content view has spawned and scrolls the list back to its start.
		/// </summary>
		public void Reset()
		{
			IDynamicContentView contentView = GetComponent<IDynamicContentView>();
			if (contentView != null && contentView.CanRemoveDown)
			{
				contentView.RemoveItemsDown(int.MaxValue);
			}

			UIDraggablePanel draggablePanel = GetComponent<UIDraggablePanel>();
			if (draggablePanel != null)
			{
				draggablePanel.ResetPosition();
			}
		}
	}
}
