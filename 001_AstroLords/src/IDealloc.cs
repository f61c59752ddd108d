/// <summary>
/// Declares a single Dealloc method; IDataObserver declares the same signature separately.
/// </summary>
public interface IDealloc
{
	void Dealloc();
}
