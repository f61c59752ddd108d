/*
 * Lists weapons from an entity container under a title for spent or for robbed weapons. On the
 * mobile UI, Show hands the container to EntityContainerView instead. Otherwise it opens the popup
 * through PopUpController, and Init clears the old rows and adds one shop slot per weapon type;
 * clicking a slot opens its info popup.
 */
using AstroLords.Domain;
using AstroLords.Shop;
using UnityEngine;

public class UsedWeaponsPopup : MonoBehaviour
{
	[SerializeField] private UILabel _title;
	[SerializeField] private GameObject _table;
	[SerializeField] private GameObject _weaponItemPrefab;
	[SerializeField] private UIDraggablePanel _dragPanel;

	private static System.Action<ShopLot> amk;

	public static void Show(EntityContainer weapons, bool isSpentWeapons)
	{
		if (Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI)
		{
			EntityContainerView.ShowWeapons(weapons);
			return;
		}

		PopUpController.Instance.showPopUp("Battle/UsedWeaponsPopup").GetComponent<UsedWeaponsPopup>().Init(weapons, isSpentWeapons);
	}

	private void Init(EntityContainer container, bool isSpentWeapons)
	{
		if (isSpentWeapons)
		{
			_title.text = AstroLordsLocalization.getValue("USED_WEAPONS_TITLE");
		}
		else
		{
			_title.text = AstroLordsLocalization.getValue("ROBBED_WEAPONS_TITLE");
		}

		_dragPanel.ResetPosition();

		foreach (Transform child in _table.transform)
		{
			// Destroy waits until the end of the frame, so the old rows are switched off first to
			// vanish at once.
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}

		// Each type adds one row showing its quantity.
		foreach (EntityType weaponType in container.Quantities.Keys)
		{
			GameObject row = NGUITools.AddChild(_table, _weaponItemPrefab, false);
			ShopSlotView view = row.GetComponent<ShopSlotView>();
			int quantityInEntityType = container.GetQuantityInEntityType(weaponType);

			view.Init(new ShopCountableLot(weaponType, quantityInEntityType), false, null,
				(ShopLot lot) => { ShopItemInfoPopup.ShowInfoPopup(lot); });
		}
		// Asks the table to lay out the rows just added.
		_table.GetComponent<UITable>().repositionNow = true;
	}

	public void Close()
	{
		PopUpController.Instance.closePopup();
	}
}
