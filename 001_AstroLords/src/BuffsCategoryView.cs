/*
 * Shows one statistics category: a title and an icon from the category info, then one BuffsView
 * for each distinct destination predicate. Buffs are first grouped by FullPredicate. Every buff is
 * then also added to each other group whose first config IsSubsetOf that buff's config. Groups
 * that hold only Limit-order buffs are dropped, the pooled views are resized to the remaining
 * groups, and each view gets its group and predicate.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using UnityEngine;

public class BuffsCategoryView : MonoBehaviour
{
    [SerializeField] private UITable _table;
    [SerializeField] private BuffsView _oneDestinationBuffsViewPrefab;
    [SerializeField] private UILabel _title;
    [SerializeField] private UISprite _ico;

    private List<BuffsView> _items = new List<BuffsView>();

    public void Show(StatisticsConfigInfo buffType, IEnumerable<BuffConfigAndDescriptorPair> buffs)
    {
        _oneDestinationBuffsViewPrefab.gameObject.SetActive(false);

        if (_title != null)
        {
            _title.text = buffType.LocalizedName;
        }
        if (_ico != null)
        {
            _ico.spriteName = buffType.picture;
            _ico.MakePixelPerfect();
        }

        if (_table != null)
        {
            _table.repositionNow = true;
        }

        //spliting on destination buffs
        Dictionary<string, List<BuffConfigAndDescriptorPair>> destinationBuffs = new Dictionary<string, List<BuffConfigAndDescriptorPair>>();
        foreach (var buffPair in buffs)
        {
            // Each group is created by a buff with that predicate, so entry [0] always has the
            // key's predicate; the later steps rely on this.
            if (!destinationBuffs.ContainsKey(buffPair.Config.FullPredicate))
            {
                destinationBuffs.Add(buffPair.Config.FullPredicate, new List<BuffConfigAndDescriptorPair>());
            }
            destinationBuffs[buffPair.Config.FullPredicate].Add(buffPair);
        }

        //applying buff limits for all buffValues
        foreach (var buffPair in buffs)
        {
            // A buff can join several groups, but never the group keyed by its own predicate,
            // which already holds it.
            foreach (var destinationBuffKey in destinationBuffs.Keys)
            {
                if (buffPair.Config.FullPredicate == destinationBuffKey)
                {
                    continue;
                }
                var destinationBuff = destinationBuffs[destinationBuffKey][0].Config;
                if (destinationBuff.IsSubsetOf(buffPair.Config))
                {
                    destinationBuffs[destinationBuffKey].Add(buffPair);
                }
            }
        }

        //filtering buffs that has no values
        List<string> keysToRemove = new List<string>();
        foreach (var desBuff in destinationBuffs)
        {
            var hasValues = false;
            foreach (var buffConfigAndDescriptorPair in desBuff.Value)
            {
                // A group is kept if at least one entry has an order other than Limit; a group
                // made only of limits is removed.
                if (buffConfigAndDescriptorPair.Config.Order != BuffApplyOrder.Limit)
                {
                    hasValues = true;
                    break;
                }
            }
            if (!hasValues)
            {
                keysToRemove.Add(desBuff.Key);
            }
        }
        foreach (var keyToRemove in keysToRemove)
        {
            destinationBuffs.Remove(keyToRemove);
        }
        
        AppUtils.AdjustViewsCount(_items, _table.gameObject, _oneDestinationBuffsViewPrefab, destinationBuffs.Count, true);

        int i = 0;
        foreach (var destinationBuff in destinationBuffs)
        {
            // Entry [0]'s predicate equals the group key, which BuffsView uses for its title,
            // description and limit labels.
            string predicate = destinationBuff.Value[0].Config.FullPredicate;
            _items[i].Show(destinationBuff.Value, predicate);
            i++;
        }

        if (_table != null)
        {
            _table.repositionNow = true;
        }
    }
}
