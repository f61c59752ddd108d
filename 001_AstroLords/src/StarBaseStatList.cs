/*
 * Rebuilds a statistics table from a list of categories: one category object per StatInfo, holding
 * one item per buff, then lays the table out again. The two prefabs are inactive templates cloned
 * for each entry.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class StarBaseStatList : MonoBehaviour
{
    [SerializeField]
    private StarBaseStatItem _itemPrefab;

    [SerializeField]
    private GameObject _statisticCategoryPrefab;

    private List<GameObject> _statisticCategoryItems = new List<GameObject>();

    private void Start()
    {
        // Templates are hidden so only their clones are seen.
        _statisticCategoryPrefab.SetActive(false);
        _itemPrefab.gameObject.SetActive(false);
    }

    public void SetItemsInStatistics(List<StatInfo> statisticCategories)
    {
        foreach (var item in _statisticCategoryItems)
        {
            // Destroy is deferred to the end of the frame, so deactivating first hides the old
            // entry at once.
            item.SetActive(false);
            Destroy(item);
        }

        _statisticCategoryItems.Clear();

        foreach (var category in statisticCategories)
        {
            var itemGO = NGUITools.AddChild(gameObject, _statisticCategoryPrefab, false);
            itemGO.SetActive(true);
            var ui = itemGO.GetComponent<StarBaseStatisticsCategoryItemUI>();
            // For a config named "attack" the key is "statistics_attack_title".
            ui.Title.text = AstroLordsLocalization.getValue(string.Format("statistics_{0}_title", category.config.name));
            foreach (var buff in category.buffs)
            {
                var item = NGUITools.AddChild(ui.Table.gameObject, _itemPrefab.gameObject, false);
                item.SetActive(true);
                item.GetComponent<StarBaseStatItem>().SetItemInStarBaseStatistic(category, buff);
            }
            _statisticCategoryItems.Add(itemGO);
        }

        gameObject.GetComponent<ExtendedUITable>().Reposition();
    }
}
