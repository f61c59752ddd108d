/*
 * Purchase popup that observes IAPModel while enabled. A model change only sets a flag, and the
 * next Update rebuilds the list: the prefab template is hidden, the TapJoy section is shown only
 * on mobile, old rows are destroyed and one row is created per product in model order. The table
 * is then repositioned and the scroll panel reset.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;

public class IAPView : MonoBehaviour, IObserver
{
	[SerializeField]
	private IAPItemView _itemPrefab;

	[SerializeField]
	private UIDraggablePanel _itemsPanel;

	[SerializeField]
	private UITable _itemsTable;

	[SerializeField]
	private GameObject _tapJoyParent;
	
	private List<IAPItemView> _items = new List<IAPItemView>();

	private bool _changesExist;

	private void OnEnable()
	{
		IAPModel.Instance.AddObserver(this);
		UpdateAll();
	}
	
	private void OnDisable()
	{
		IAPModel.Instance.RemoveObserver(this);
	}

	public void Close()
	{
		PopUpController.Instance.closePopup();
	}

	public void UpdateAll()
	{
		this.InitItems();
		this.RemoveItems();
		this.UpdateItems();
	}

	/// <summary>
	/// Deferring to Update means several notifications in one frame cause a single rebuild.
	/// </summary>
	public void UpdateData(IObservable data)
	{
		_changesExist = true;
	}

	private void Update()
	{
		if (_changesExist && IAPModel.Instance != null)
		{
			_changesExist = false;
			UpdateAll();
		}
	}
	
	private void InitItems()
	{
		if(_itemPrefab != null)
		{
			// The prefab lives in the scene as a template, so it is hidden; each clone is switched
			// on after being added.
			_itemPrefab.gameObject.SetActive(false);
		}

		if (_tapJoyParent != null)
		{
			_tapJoyParent.SetActive(AppGlobalVariables.IsMobile);
		}
	}

	private void UpdateItems()
	{
		if (IAPModel.Instance.ProductList == null) {
			return;
		}

		foreach (IAPItemView item in _items) {
			DestroyImmediate(item.gameObject);
		}
		_items.Clear();

		int index = 0;
		foreach(IAPProduct product in IAPModel.Instance.ProductList)
		{
			GameObject go = NGUITools.AddChild(_itemsTable.gameObject, _itemPrefab.gameObject, false);
			go.SetActive(true);
			IAPItemView view = go.GetComponent<IAPItemView>();
			// Index is set before Product so the icon is right when the Product setter redraws the
			// row.
			view.Index = index;
			view.Product = product;
			// Called again because the Product setter skips the redraw when the clone already
			// holds the same reference.
			view.UpdateView ();
			++index;
			_items.Add(view);
		}

		// Rows were just added or removed, so the table is laid out again and the scroll position
		// reset.
		_itemsTable.Reposition();
		_itemsTable.repositionNow = true;
		_itemsPanel.ResetPosition();
	}
	
	private void RemoveItems()
	{
		foreach (IAPItemView item in _items) {
			NGUITools.DestroyImmediate(item.gameObject);
		}
		_items.Clear();
		_itemsTable.Reposition();
		_itemsTable.repositionNow = true;
		_itemsPanel.ResetPosition();
	}

	private void OnTapJoyClicked()
	{

	}
}
