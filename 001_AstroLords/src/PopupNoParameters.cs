/// <summary>
/// Observer with no key, data or depth that ignores DataChanged. OnEnable calls DataChanged with an
/// empty key and null each time it is enabled, so a subclass can override it to run setup on every
/// enable.
/// </summary>
public class PopupNoParameters : BaseObserverBehaviour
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
	
	public virtual void OnEnable()
	{
		base.OnEnable();
		DataChanged(string.Empty, null);
	}
}
