/*
 * Shows icons for the statistics derived from a list of buff configs. Init collects the UISprite
 * of every descendant whose name contains "item", sorted by name so slot order follows the naming.
 * Each data change fills the slots in that order and hides the rest, then repositions a UITable if
 * one is present.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain;

public class GroupedPredicateObserverBehaviour : BaseDataTypeObserverBehaviour<List<BuffConfig>>
{
    private List<UISprite> _icons;

    public override void Init()
    {
        base.Init();

        // Each matched object is expected to carry a UISprite.
        var goes = gameObject.recursiveChildsContainsName("item", true);
        goes = ArrayUtils.sortByString(goes, x => x.name);

        _icons = new List<UISprite>();
        foreach (var t in goes)
        {
            _icons.Add(t.GetComponent<UISprite>());
        }

    }

    /// <summary>
    /// The slot list is released here, so Init must run again before any further data arrives.
    /// </summary>
    public override void Dealloc()
    {
        _icons.Clear();
        _icons = null;
        base.Dealloc();
    }

    protected override void DataHasChanged(string key, List<BuffConfig> data)
    {
        base.DataHasChanged(key, data);

        List<StatisticsConfigInfo> predicateStatConfigs = StatisticsConfigInfo.generateStatConfigsByBuffs(data);
        
        int k = 0;
        foreach (var t in predicateStatConfigs)
        {
            // Configs without an icon take no slot, and configs beyond the slot count are dropped.
            // For example, five slots and three icons fill slots 0 to 2 and hide 3 and 4.
            if(string.IsNullOrEmpty(t.icon))
                continue;

            if (k >= _icons.Count)
                break;

            _icons[k].spriteName = t.icon;
            _icons[k].gameObject.SetActive(true);
            k++;
        }

        for (var i = k; i < _icons.Count; i++)
        {
            _icons[i].gameObject.SetActive(false);
        }


        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().Reposition();
        }
    }
}
