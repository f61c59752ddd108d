using System.Collections.Generic;

namespace AstroLords.Observers
{
	/// <summary>
	/// Keeps a list of observers and tells each of them, with UpdateData(this), when
	/// NotifyObservers is called. Between StartBatchChange and the matching EndBatchChange the
	/// notifications are held back, and one notification goes out when the outermost batch ends
	/// if anything was notified inside it.
	/// </summary>
	public class Observable : IObservable
	{
		private readonly List<IObserver> _observers = new List<IObserver>();
		private int _batchDepth;
		private bool _changedInBatch;

		/// <summary>
		/// An observer is added once; adding it again changes nothing.
		/// </summary>
		public virtual void AddObserver(IObserver observer)
		{
			if (observer == null || _observers.Contains(observer))
			{
				return;
			}

			_observers.Add(observer);
		}

		public virtual void RemoveObserver(IObserver observer)
		{
			_observers.Remove(observer);
		}

		public virtual void ClearObservers()
		{
			_observers.Clear();
		}

		public bool ContainsObserver(IObserver observer)
		{
			return _observers.Contains(observer);
		}

		/// <summary>
		/// Observers are called in the order they were added. One that is removed while others are
		/// being told is not called any more; one that is added then is called from the next
		/// notification on.
		/// </summary>
		public virtual void NotifyObservers()
		{
			if (_batchDepth > 0)
			{
				_changedInBatch = true;
				return;
			}

			_changedInBatch = false;
			IObserver[] observers = _observers.ToArray();
			for (int i = 0; i < observers.Length; i++)
			{
				if (_observers.Contains(observers[i]))
				{
					observers[i].UpdateData(this);
				}
			}
		}

		/// <summary>
		/// Batches nest; StartBatchChangeVirtual runs when the outermost one starts.
		/// </summary>
		public void StartBatchChange()
		{
			_batchDepth++;
			if (_batchDepth == 1)
			{
				StartBatchChangeVirtual();
			}
		}

		/// <summary>
		/// When the outermost batch ends, EndBatchChangeVirtual runs first; the held-back
		/// notification goes out after it, unless the override has notified already.
		/// </summary>
		public void EndBatchChange()
		{
			// An end without a start has no batch to close.
			if (_batchDepth == 0)
			{
				return;
			}

			_batchDepth--;
			if (_batchDepth > 0)
			{
				return;
			}

			EndBatchChangeVirtual();
			if (_changedInBatch)
			{
				NotifyObservers();
			}
		}

		protected virtual void StartBatchChangeVirtual()
		{
		}

		protected virtual void EndBatchChangeVirtual()
		{
		}
	}
}
