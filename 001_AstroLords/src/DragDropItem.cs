/*
 * Lets an NGUI widget be dragged out of its parent and dropped onto a DragDropContainer. On the
 * first OnDrag it saves its parent, moves under DragDropRoot.root and tells DragDropRootOnEnable.
 * Later drags make it follow the mouse through the camera of the last active UI root. Releasing
 * the press while it is under the root calls Drop, which re-parents the item and fires OnDrop with
 * the container, or null when there is none. The mIsDragging setter switches the listed components
 * and objects off or on whenever the drag state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[AddComponentMenu("NGUI/Examples/Drag and Drop Item")]
public class DragDropItem : MonoBehaviour
{
	public GameObject prefab;

	[SerializeField] private bool _destroyAfterDrop;
	
	[SerializeField]
	private List<MonoBehaviour> _disableOnDrag;
	
	[SerializeField]
	private List<GameObject> _deactivateOnDrag;

	private Transform mTrans;

	private bool _mIsDragging;
	
	/// <summary>
	/// Acts only on a real change, so OnPress setting false over and over does not toggle the lists
	/// again.
	/// </summary>
	private bool mIsDragging
	{
		get { return _mIsDragging; }
		set
		{
			if (_mIsDragging == value)
			{
				return;
			}
			
			_mIsDragging = value;
			
			foreach (var obj in _disableOnDrag)
			{
				obj.enabled = !_mIsDragging;
			}
			
			foreach (var go in _deactivateOnDrag)
			{
				go.SetActive(!_mIsDragging);
			}
		}
	}
	
	/// <summary>
	/// Records whether this item turned stickyPress on, so that it only clears a flag it set
	/// itself.
	/// </summary>
	bool mSticky;
	Transform mParent;
	
	// Event delegate to be called if Drop is happened
	// If we want to have different logic of drop for different objects we use this
	public Action<DragDropContainer> OnDrop;
	
	public Action<Vector2> OnDragging;

	[SerializeField]
	private Vector3 _onDragShift;

	void UpdateTable ()
	{
		UITable table = NGUITools.FindInParents<UITable>(gameObject);

		if (table != null) table.repositionNow = true;
		else
		{
			UIGrid grid = NGUITools.FindInParents<UIGrid>(gameObject);
			if (grid != null) grid.repositionNow = true;
		}
	}

	void Drop ()
	{
		// Is there a container under the object?
		Collider col = UICamera.lastHit.collider;
		DragDropContainer container = (col != null) ? col.gameObject.GetComponent<DragDropContainer>() : null;

		if (container != null)
		{
			// The parent has been assigned -- perform the drop
			mTrans.parent = container.transform;
			Vector3 pos = mTrans.localPosition;
			pos.z = 0f;
			mTrans.localPosition = pos;
		}
		else
		{
			// No valid parent -- the object should revert
			mTrans.parent = mParent;
			Vector3 pos = mTrans.localPosition;
			pos.z = 0f;
			mTrans.localPosition = pos;
		}

		UpdateTable();
		NGUITools.MarkParentAsChanged(gameObject);

		// Call drop delegate
		if (OnDrop != null)
		{
			OnDrop(container);
		}
		
		if (DragDropRootOnEnable.Instance != null)
		{
			DragDropRootOnEnable.Instance.OnDraggingEnd(this);
		}

		// Destroy this object after Drop
		if (this != null && _destroyAfterDrop && gameObject != null)
		{
			DestroyImmediate(gameObject);
		}
	}

	// Use this for initialization
	void Awake ()
	{
        mTrans = transform;
	}

	/// <summary>
	/// Touch IDs of -2 and below are ignored.
	/// </summary>
	void OnDrag (Vector2 delta)
	{
		if (enabled && UICamera.currentTouchID > -2)
		{
			if (!mIsDragging)
			{
				mIsDragging = true;
				mParent = mTrans.parent;
				mTrans.SetParent(DragDropRoot.root);
				Vector3 pos = mTrans.localPosition;
				pos.z = 0f;
				mTrans.localPosition = pos;
				NGUITools.MarkParentAsChanged(gameObject);
				
				if (DragDropRootOnEnable.Instance != null)
				{
					DragDropRootOnEnable.Instance.OnDraggingStart(this);
				}
			}
			else
			{
				var rootGameObject = PopUpController.GetLastActiveUIRoot();
				
				float ratio = AppUtils.TransformScreenToUIScale();
				Vector3 position = rootGameObject.GetComponentInChildren<Camera>().ScreenToWorldPoint(AstroInput.mousePosition + _onDragShift);
				
				position.z = mTrans.position.z;
				
				mTrans.position = position;
				mTrans.localPosition = new Vector3(mTrans.localPosition.x, mTrans.localPosition.y, _onDragShift.z);
				
				// Call dragging delegate 
				if (OnDragging != null)
				{
					OnDragging(delta);
				}
			}
		}
		
	}

	private IEnumerator FixingNGUI()
	{
		yield return new WaitForSeconds(0.2f);
		transform.parent.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		transform.parent.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		transform.parent.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		transform.parent.gameObject.SetActive(true);
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (isPressed)
			{
				if (!UICamera.current.stickyPress)
				{
					mSticky = true;
					UICamera.current.stickyPress = true;
				}
			}
			else if (mSticky)
			{
				mSticky = false;
				UICamera.current.stickyPress = false;
			}
			
			mIsDragging = false;

			// The collider is off while pressed, so the hit that Drop reads is not this item's own
			// collider.
			Collider col = collider;
			if (col != null) col.enabled = !isPressed;

			// Drop only if the parent is set to the DragDropRoot
			if (!isPressed && mTrans.parent == DragDropRoot.root)
			{
				Drop();
			}
			
			// save parent after drop, for tutorial pointer
			if (mTrans != null && mTrans.parent != null)
			{
				mParent = mTrans.parent;
			}
		}
	}
}
