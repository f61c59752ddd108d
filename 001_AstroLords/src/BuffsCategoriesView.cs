/*
 * Groups buffs by statistics category name and shows one BuffsCategoryView per category in a
 * table. Buffs hidden by AstroLordsLocalization.BuffIsVisible are dropped first, and so is every
 * category whose remaining buffs all use the Limit apply order. Item views are reused or added
 * through AppUtils.AdjustViewsCount. Afterwards the table is flagged for relayout and the scroll
 * panel is reset.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Services;
using Assets.Scripts.Clean.Configuration;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffsCategoriesView : MonoBehaviour
{
    [SerializeField]
    private BuffsCategoryView _itemPrefab;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private UIDraggablePanel _panel;
    private List<BuffsCategoryView> _items = new List<BuffsCategoryView>();

    public void Show(IEnumerable<BuffConfigAndDescriptorPair> buffs)
    {
        // Keeps the template row hidden so it is never shown as an extra row.
        this._itemPrefab.gameObject.SetActive(false);
        Dictionary<string, List<BuffConfigAndDescriptorPair>> buffsByCategory = new Dictionary<string, List<BuffConfigAndDescriptorPair>>();
        foreach (BuffConfigAndDescriptorPair pair in buffs)
        {
            // Filtering happens before grouping, so a category whose buffs are all invisible gets
            // no row.
            if (!AstroLordsLocalization.BuffIsVisible(pair.Config.FullPredicate))
            {
                continue;
            }
            if (!buffsByCategory.ContainsKey(pair.Config.statisticsCategory.name))
            {
                buffsByCategory.Add(pair.Config.statisticsCategory.name, new List<BuffConfigAndDescriptorPair>());
            }
            buffsByCategory[pair.Config.statisticsCategory.name].Add(pair);
        }
        List<string> limitOnlyCategories = new List<string>();
        foreach (KeyValuePair<string, List<BuffConfigAndDescriptorPair>> category in buffsByCategory)
        {
            bool hasNonLimitBuff = false;
            foreach (BuffConfigAndDescriptorPair buff in category.Value)
            {
                // One buff with any other apply order is enough to keep its category. A category
                // holding only two Limit buffs is removed.
                if (buff.Config.Order != BuffApplyOrder.Limit)
                {
                    hasNonLimitBuff = true;
                    break;
                }
            }
            if (!hasNonLimitBuff)
            {
                limitOnlyCategories.Add(category.Key);
            }
        }
        // Keys are removed in a second pass because a Dictionary cannot be changed while it is
        // being enumerated.
        foreach (string key in limitOnlyCategories)
        {
            buffsByCategory.Remove(key);
        }
        // Grows or shrinks _items to exactly one view per remaining category.
        AppUtils.AdjustViewsCount<BuffsCategoryView>(this._items, this._table.gameObject, this._itemPrefab, buffsByCategory.Count, true, 0);
        int index = 0;
        foreach (KeyValuePair<string, List<BuffConfigAndDescriptorPair>> category in buffsByCategory)
        {
            // Views are filled in dictionary enumeration order. Each category name must be a key
            // in StatisticsConfigInfo.BuffTypeNameToType.
            this._items[index].Show(StatisticsConfigInfo.BuffTypeNameToType[category.Key], category.Value);
            index++;
        }
        // Asks the UITable to lay out its rows again after their contents changed.
        this._table.repositionNow = true;
        if (this._panel != null)
        {
            this._panel.ResetPosition();
        }
    }
}
