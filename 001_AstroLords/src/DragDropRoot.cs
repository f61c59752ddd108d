using UnityEngine;

/// <summary>
/// The object that a DragDropItem is moved under while it is dragged, so that it leaves its grid
/// or table and is drawn above the rest of the window.
/// </summary>
public class DragDropRoot : MonoBehaviour
{
	public static Transform root;

	protected virtual void Awake()
	{
		root = transform;
	}
}
