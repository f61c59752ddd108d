/*
 * Shows advisor notifications through one item view that is created on demand from a prefab and
 * reused for every later notification. The static Instance is set only while the component is
 * enabled. Disabling it destroys the item, and the next Show builds a new one.
 */
using UnityEngine;

public class AdvisorNotificationView : MonoBehaviour
{
	[SerializeField]
	private AdvisorNotificationItemView _itemPrefab = null;
	private AdvisorNotificationItemView _item = null;

    public bool ShouldAutoHide
    {
        get
        {
            return _item == null ? false : _item.ShouldAutoHide();
        }
    }


	public static AdvisorNotificationView Instance { get; private set; }

	void OnEnable()
	{
		Instance = this;
	}

	void OnDisable()
	{
		Instance = null;
		if(_item != null)
		{
			Destroy(_item.gameObject);
		}
	}

	public void Show(AdvisorNotificationModel notification)
	{
		// Unity's overloaded equality reports a destroyed component as null, so a call through a
		// stale Instance does nothing.
		if(this == null)
		{
			return;
		}
		
		if(_item == null)
		{
			// Unity treats a destroyed item as null here too, so an item destroyed in OnDisable is
			// rebuilt on the next call.
			_item = NGUITools.AddChild(gameObject, _itemPrefab.gameObject, false).GetComponent<AdvisorNotificationItemView>();
		}
		
		// The item's position is reset before every Show, even when it is reused.
		_item.transform.localPosition = new Vector3(0,-200,0);
		_item.Show(notification);
	}

	public void Hide()
	{
		if(_item != null)
		{
			_item.StartHiding();
		}
	}
		
	public bool CanShowNotification
	{
		get
		{
			// A new notification fits when no item exists yet or the current one has finished
			// hiding.
			return _item == null || _item.IsHidden;
		}
	}

	public void OnMaximizePressed()
	{
		if(_item == null)
		{
			return;
		}

		_item.OnMaximizePressed();
	}
}
