/*
 * Popup that lists the entries of an EntityContainer, one view per quantity entry, built from
 * either a storage-slot prefab or an item prefab. SetEntityContainer sizes the view list to the
 * entry count and fills each view in enumeration order. It then toggles an empty placeholder and
 * schedules a reposition of the grid or table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AstroLords.Shop;
using AstroLords.Domain;


public class EntityContainerView : MonoBehaviour
{
	[SerializeField]
	StorageSlotView _countablePrefab;

	[SerializeField]
	EntityContainerItemView _itemPrefab;
	
	[SerializeField]
	UITable _countablesTable;
	
	[SerializeField]
	UIGrid _countablesGrid;
	
	[SerializeField]
	bool _twoColumnsTable;
	
	[SerializeField]
	GameObject _emptyParent;

	List<StorageSlotView> _shownCountables = new List<StorageSlotView>();
	List<EntityContainerItemView> _shownItems = new List<EntityContainerItemView>();


	public static void Show(EntityContainer container, Action<ShopLot> onItemPressed)
	{
		EntityContainerView popup = PopUpController.Instance.showPopUp("General/CountablesPopup").GetComponent<EntityContainerView>();
		popup.SetEntityContainer(container, onItemPressed);
	}
	
	public static void ShowWeapons(EntityContainer container)
	{
		Show(container, delegate(ShopLot presedItem)
		{
			WeaponInfoPopup.Show(presedItem.Type, -1, -1, -1, false, -1);
		});
	}

	IRepositionable ItemsParent
	{
		get
		{
			// A grid takes precedence over a table when both are assigned.
			IRepositionable parent = _countablesGrid != null ? (IRepositionable)_countablesGrid : _countablesTable;
			return parent;
		}
	}

	bool UseStorageSlotOrItemView
	{
		get
		{
			return _countablePrefab != null;
		}
	}
	
	public void SetEntityContainer(EntityContainer container, Action<ShopLot> onItemPressed)
	{
		if(UseStorageSlotOrItemView)
		{
			// The template is hidden so that only the created copies show.
			_countablePrefab.gameObject.SetActive(false);
			AppUtils.AdjustViewsCount(
				_shownCountables,
				ItemsParent.GetGameObject(),
				_countablePrefab,
				container.Quantities.Count);
		}
		else
		{
			_itemPrefab.gameObject.SetActive(false);
			AppUtils.AdjustViewsCount(
				_shownItems,
				ItemsParent.GetGameObject(),
				_itemPrefab,
				container.Quantities.Count);
		}
		
		int i = 0;
		foreach(var kvp in container.Quantities)
		{
			if(UseStorageSlotOrItemView)
			{
				ShopCountableLot sl = new ShopCountableLot(kvp.Key, kvp.Value, false);
				// The list is indexed by i, so after AdjustViewsCount it must hold at least one
				// view per entry.
				_shownCountables[i].Init(sl, false, null, onItemPressed);
			}
			else
			{
				_shownItems[i].Show(kvp.Key, kvp.Value);
			}
			i++;
		}
		
		if(_countablesTable != null
			&& _twoColumnsTable)
		{
			// Example: 5 entries give CeilToInt(2.5) = 3 columns, so they fill two rows.
			_countablesTable.columns = Mathf.CeilToInt(container.Quantities.Count * 0.5f);
		}

		if(_emptyParent != null)
		{
			_emptyParent.SetActive(container.Quantities.Count == 0);
		}
		
		// Repositioning happens after a short delay, not at once.
		MonoBehaviourInstance.RepositionAfterSmallDelay(ItemsParent);
	}
	
	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
	
}
