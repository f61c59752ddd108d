/*
 * Observer base for popups that take two typed arguments. Its binding members return empty values,
 * and ShowPopup2Parameters opens a popup by path and passes the two arguments to the
 * Popup2Parameters component on it.
 */
using UnityEngine;

public class Popup2Parameters<T1, T2> : BaseObserverBehaviour
{
	
	public override void Init ()
	{
		base.Init ();
	}
	
	public override void Dealloc ()
	{
		base.Dealloc ();
	}
	
	public override object Data
	{
		get
		{
			return null;
		}
	}

	public override string Key
	{
		get
		{
			return string.Empty;
		}
	}

	public override bool IsReceiveDataFromParent
	{
		get
		{
			return false;
		}
	}

	public override ObserverLinkType observerLinkType
	{	
		get 
		{
			return ObserverLinkType.Unknown;
		}
		set
		{
		}
	}

	public override int Depth
	{
		get
		{
			return 0;
		}
	}

	public override void DataChanged (string argKey, object data)
	{
	}
	
	protected virtual void DataHasChanged(T1 arg1, T2 arg2)
	{
	}

	public static GameObject ShowPopup2Parameters(string path, T1 arg1, T2 arg2)
	{
		var popup = PopUpController.Instance.showPopUp(path);
		// The popup must carry a component of exactly this generic type; the lookup happens before
		// DataHasChanged is called on it.
		var beh = popup.GetComponent<Popup2Parameters<T1, T2>>();
		beh.DataHasChanged(arg1, arg2);
		return popup;
	}
}
