/*
 * Fills a fixed list of slot views from PresetsManager. The list position is used as each preset's
 * index. Show registers the view as an observer and OnDestroy removes it, so every PresetsManager
 * notification rebuilds all slots.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

public class PresetsView : MonoBehaviour, IObserver
{
    [SerializeField]
    private List<PresetItemView> _presets;

    [SerializeField]
    private UITable _itemsTable;

    private long _captainId;

    public void Show(long captainId)
    {
        PresetsManager.Observable.AddObserver(this);
        _captainId = captainId;
        UpdateData(null);
    }

    /// <summary>
    /// The observable argument is ignored; every slot is rebuilt from its current name, so one call
    /// handles saves, loads and the first display.
    /// </summary>
    public void UpdateData(IObservable data)
    {
        for (var ind = 0; ind < _presets.Count; ind++)
        {
            var model = new PresetModel(PresetsManager.GetPresetName(_captainId, ind), ind, _captainId);
            _presets[ind].Init(model);
        }
        if (_itemsTable != null)
        {
            _itemsTable.RepositionAfterSmallDelay();
        }
    }

    void OnDestroy()
    {
        PresetsManager.Observable.RemoveObserver(this);
    }
}
