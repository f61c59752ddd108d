/// <summary>
/// Abstract base for data-bound behaviours. It exposes name, dealloc state and gameObject through
/// explicit IDataObserver members, and leaves key, depth, parent-link mode, data and change
/// handling to subclasses.
/// </summary>
public abstract class BaseObserverBehaviour : BaseBehaviour, IDataObserver
{
	string IDataObserver.name
	{
		get
		{
			return name;
		}
	}

	bool IDataObserver.isDealloced
	{
		get
		{
			return isDealloced;
		}
	}

	UnityEngine.GameObject IDataObserver.gameObject
	{
		get
		{
			return gameObject;
		}
	}
	
	public bool DisableVerification;

	public abstract string Key {get;}
	public abstract int Depth {get;}
	public abstract bool IsReceiveDataFromParent {get;}
	public abstract ObserverLinkType observerLinkType {get; set;}
	public abstract object Data {get;}

    #region IDataObserver implementation
	public abstract void DataChanged(string key, object data);

    #endregion
}
