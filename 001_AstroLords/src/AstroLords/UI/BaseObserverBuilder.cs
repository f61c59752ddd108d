/*
 * Base for Unity components that watch one Observable model: InitWithModel stores it and registers
 * as observer, Start runs RegisterEventHandlers, OnDestroy unregisters from the model and then
 * calls Dealloc, and each update is cast to T and stored.
 */
using System;
using UnityEngine;

namespace AstroLords.UI
{
using AstroLords.Observers;

public class BaseObserverBuilder<T> : MonoBehaviour, IObserver where T : Observable
{
	protected T model { get; private set; }

	protected T observedData { get; set; }

	public virtual void InitWithModel(T model)
	{
		this.model = model;
		model.AddObserver(this);
	}

	public virtual void Dealloc()
	{
	}

	private void Start()
	{
		RegisterEventHandlers();
	}

	private void OnDestroy()
	{
		UnregisterEventHandlers();
		Dealloc();
	}

	protected virtual void RegisterEventHandlers()
	{
	}

	protected virtual void UnregisterEventHandlers()
	{
		if (model != null)
		{
			model.RemoveObserver(this);
		}
	}

	public void UpdateData(IObservable data)
	{
		UpdateData((T)data);
	}

	protected virtual void UpdateData(T data)
	{
		observedData = data;
	}
}
}
