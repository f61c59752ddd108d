/*
 * Fills a pooled list of BuffView rows from buff configs, showing only those that
 * AstroLordsLocalization.BuffIsVisible accepts. It then lays out the grid or table and fills
 * optional title, description, limit and total labels from a predicate. The list-of-configs
 * overload pairs each config with a null descriptor and passes a null predicate to the main
 * overload. Visible buffs are counted in one pass so the pool can be sized, then shown in a second
 * pass that applies the same visibility test.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Buffs;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuffsView : MonoBehaviour
    {
        /// <summary>
        /// Only one of _buffsGrid and _buffsTable is needed as the row parent: the grid is used
        /// when set, otherwise the table.
        /// </summary>
        [SerializeField] private UIGrid _buffsGrid;
        [SerializeField] private UITable _buffsTable;
        [SerializeField] private BuffView _itemViewPrefab;
        [SerializeField] private UILabel _totalValue;
        [SerializeField] private UILabel _totalLimit;
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;

        /// <summary>
        /// Row views reused between calls; AppUtils.AdjustViewsCount resizes this list to the
        /// visible buff count.
        /// </summary>
        private List<BuffView> _items = new List<BuffView>();


        public void Show(List<BuffConfig> buffs)
        {
            List<BuffConfigAndDescriptorPair> newBuffs = new List<BuffConfigAndDescriptorPair>();
            foreach (BuffConfig buff in buffs)
            {
                newBuffs.Add(new BuffConfigAndDescriptorPair(buff, null));
            }
            Show(newBuffs, null);
        }


        public void Show(List<BuffConfigAndDescriptorPair> buffs, string predicate)
        {
            // The prefab stays inactive so it acts only as a template for new rows.
            _itemViewPrefab.gameObject.SetActive(false);

            // The first pass counts only visible buffs so the pool holds exactly one row per
            // visible buff.
            int buffsNeedShowCount = 0;
            foreach (BuffConfigAndDescriptorPair buff in buffs)
            {
                if (AstroLordsLocalization.BuffIsVisible(buff.Config.FullPredicate))
                {
                    buffsNeedShowCount++;
                }
            }
            GameObject parent = _buffsGrid != null ? _buffsGrid.gameObject : _buffsTable.gameObject;
            AppUtils.AdjustViewsCount(_items, parent, _itemViewPrefab, buffsNeedShowCount, true);

            int i = 0;
            // This pass must skip exactly the buffs the counting pass skipped, or i would run past
            // the end of _items.
            foreach (BuffConfigAndDescriptorPair buff in buffs)
            {
                if (!AstroLordsLocalization.BuffIsVisible(buff.Config.FullPredicate))
                {
                    continue;
                }

                _items[i].Show(buff.Config, buff.Desc);
                i++;
            }

            if (AppGlobalVariables.MobileUI)
            {
                MonoBehaviourInstance.RepositionAfterSmallDelay(_buffsGrid);
                MonoBehaviourInstance.RepositionAfterSmallDelay(_buffsTable);
            }
            else if (_buffsGrid != null)
            {
                _buffsGrid.Reposition();
            }
            else
            {
                _buffsTable.repositionNow = true;
            }

            if (_title != null)
            {
                var title = BuffConfig.GetLocalizedTitle(predicate);
                _title.gameObject.SetActive(!string.IsNullOrEmpty(title));
                _title.text = title;
            }
            if (_description != null)
            {
                var desc = BuffConfig.GetLocalizedDescription(predicate);
                _description.gameObject.SetActive(!string.IsNullOrEmpty(desc));
                _description.text = desc;
            }
            if (_totalLimit != null)
            {
                // The limit text comes from a config built from the predicate alone; with the
                // list-of-configs overload that predicate is null.
                var config = new BuffConfig(predicate);
                _totalLimit.text = BuffConfig.GetLocalizedBuffLimitsForBuff(config);
            }
            if (_totalValue != null)
            {
                // The total is computed from every pair passed in, including those hidden by the
                // visibility test.
                _totalValue.text = BuffConfig.GetShownTotalValue(buffs);
            }
        }
    }
}
