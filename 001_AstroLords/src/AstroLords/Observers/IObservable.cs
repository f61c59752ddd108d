/*
 * Observer registration, plus a pair of calls that bracket a batch of changes.
 */
namespace AstroLords.Observers
{
	public interface IObservable
	{
		void AddObserver(IObserver observer);

		void RemoveObserver(IObserver observer);

		void StartBatchChange();

		void EndBatchChange();
	}
}
