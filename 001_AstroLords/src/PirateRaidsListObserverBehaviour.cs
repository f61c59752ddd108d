/*
 * Builds the raid entries like the base list, but without the base empty-key check. It then
 * recreates free slots from the limit held by _raidSlotsLImit's DataObserverBehaviour minus the
 * entry count. The first slots, one for each raid in progress, are locked: the collider is off,
 * "Plus" is hidden and "ProgressLabel" is shown. The premium offer appears when entries plus
 * running raids equal the limit and no premium account is active. Reposition is sent up the
 * hierarchy and to this object last, after the slot set is final.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using UnityEngine;

/// <summary>
/// Список пиратских рейдов со свободными слотами до лимита.
/// Слоты под выполняемые рейды заблокированы; если лимит исчерпан
/// и премиум-аккаунт не активен, показывается предложение премиума.
/// 
/// Лимит берётся из DataObserverBehaviour на объекте _raidSlotsLImit.
/// </summary>
public sealed class PirateRaidsListObserverBehaviour : DataListObserverBehaviour
{
	[SerializeField]
	GameObject _freeSlotPrefab;

    [SerializeField]
    GameObject _raidSlotsLImit;

    [SerializeField]
    GameObject _premiumRaidProposition;

    List<GameObject> _freeSlotsItems;

	public override void Init()
	{
		_freeSlotsItems = new List<GameObject>();
		base.Init();
	}
	
	public override void Dealloc()
	{
        _freeSlotsItems.Clear();
        _freeSlotsItems = null;
		base.Dealloc();
	}
	
	protected override void DataHasChanged(string key, object data)
	{
		GameObject prevItem = null;
        int dataInd = 0;
        bool isListContainerChanged = false;
		
		if (data != null)
        {
            IEnumerable listeners = (IEnumerable)data;
            foreach (object itemData in listeners)
            {
                if (_items.Count <= dataInd)
                {
                    isListContainerChanged = true;
                    _items.Add(CreatePrefabByItemData(itemData, dataInd));
                }
                placeItem(_items[dataInd], prevItem);
                prevItem = _items[dataInd];
                SetValueToListener(itemData, prevItem);
                dataInd++;
            }
        }
        
        for (int i = _items.Count - 1; i >= dataInd; i--)
        {
            isListContainerChanged = true;
            removeItem(_items[i]);
            _items.RemoveAt(i);
        }
		// Unboxing needs a boxed int, or it throws InvalidCastException.
		int maxSlots = (int)_raidSlotsLImit.GetComponent<DataObserverBehaviour>().GetData;

        int slotsLeft = AstroLords.Player.BaseView2.ShownPlayer.Missions.GetInProgressMissionsByType(MissionType.PIRATE_RAID).Count;
       
        foreach (GameObject item in _freeSlotsItems)
        {
            item.SetActive(false);
            GameObject.Destroy(item);
        }
		
        _freeSlotsItems.Clear();
		
        // Example: a limit of 5 with 2 entries gives 3 slots. With 2 raids running, slots 0 and 1
        // are locked and slot 2 stays open.
        for (int i = 0; i < maxSlots - _items.Count; i++)
        {            
            GameObject item = NGUITools.AddChild(gameObject, _freeSlotPrefab, false);
            if (i < slotsLeft)
            {
                item.collider.enabled = false;
                GameObjectUtils.recursiveChildByName(item, "Plus", true).SetActive(false);
                GameObjectUtils.recursiveChildByName(item, "ProgressLabel", true).SetActive(true);
                // x sorts before y, so any layout that orders by name puts locked slots ahead of
                // open ones.
                item.name = "xfreeslot";
            }
            else
            {
                item.name = "yfreeslot";
            }

            _freeSlotsItems.Add(item);
        }

        // Example: limit 5, 2 entries and 3 raids running gives 5 == 5, so without premium the
        // offer is shown. With 2 raids it stays hidden.
        _premiumRaidProposition.SetActive(maxSlots == _items.Count + slotsLeft && !Assets.Scripts.Base.Logic.BaseModel.PremiumServices.IsPremiumAccountActive);

        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
	}
}
