/*
 * Builds the espionage entries like the base list, but without the base empty-key check. It then
 * recreates one slot from _addSpiesSlotPrefab for each espionage mission in progress for the shown
 * player. The slot count does not depend on how many entries exist. The old slots are destroyed
 * first, and Reposition is sent up the hierarchy and to this object. The tip stays visible only
 * while there are no entries and no slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using UnityEngine;

/// <summary>
///     Список шпионажей. После элементов добавляются слоты по числу
///     выполняемых миссий шпионажа; если нет ни элементов, ни слотов,
///     показывается подсказка.
/// </summary>
public sealed class EspionagesListObserverBehaviour : DataListObserverBehaviour
{
    [SerializeField]
    private GameObject _addSpiesSlotPrefab;

    [SerializeField]
    private GameObject _espionageSlotsLimit;

    [SerializeField]
    private GameObject _noEspionagesTip;

    private List<GameObject> _addSpiesSlotsItems;

    public override void Init()
    {
        _addSpiesSlotsItems = new List<GameObject>();
        base.Init();
    }

    public override void Dealloc()
    {
        _addSpiesSlotsItems.Clear();
        _addSpiesSlotsItems = null;
        base.Dealloc();
    }

    protected override void DataHasChanged(string key, object data)
    {
        GameObject prevItem = null;
        var dataInd = 0;
        var isListContainerChanged = false;

        if (data != null)
        {
            var listeners = (IEnumerable) data;
            foreach (var itemData in listeners)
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

        for (var i = _items.Count - 1; i >= dataInd; i--)
        {
            isListContainerChanged = true;
            removeItem(_items[i]);
            _items.RemoveAt(i);
        }

        // Read on every update from the shown player's missions, not from serialized data.
        var maxSlots = AstroLords.Player.BaseView2.ShownPlayer.Missions.GetInProgressMissionsByType(MissionType.ESPIONAGE).Count;
        foreach (var item in _addSpiesSlotsItems)
        {
            item.SetActive(false);
            Destroy(item);
        }

        _addSpiesSlotsItems.Clear();

        for (var i = 0; i < maxSlots; i++)
        {
            var item = NGUITools.AddChild(gameObject, _addSpiesSlotPrefab, false);

            _addSpiesSlotsItems.Add(item);
        }
        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);

        // Example: 0 entries and 1 mission in progress gives one slot and hides the tip. 0 and 0
        // shows it.
        _noEspionagesTip.SetActive(_items.Count == 0 && _addSpiesSlotsItems.Count == 0);
    }
}
