/*
 * Callback that is handed the observable it is attached to.
 */
namespace AstroLords.Observers
{
	public interface IObserver
	{
		void UpdateData(IObservable data);
	}
}
