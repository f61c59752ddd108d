/*
 * Lists the shown player's buffs, one row per buff with its localized name and value, and shows
 * the buff count in a total label. Rows are rebuilt through FilteredPanel on every enable.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain.Account;
using AstroLords.Player;
using UnityEngine;

public class FilteredBaseUpgradesPanel : FilteredPanel
{
    /// <summary>
    /// Set to the most recently awakened instance.
    /// </summary>
    public static FilteredBaseUpgradesPanel Instance { get; private set; }
    [SerializeField]
    private UILabel _totalBuffs;
    [SerializeField]
    private UIDraggablePanel _scrollPanel;
    [SerializeField]
    private UIGrid _grid;

    public List<GameObject> _spawnedPanels { get; set; }

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        Load();
    }

    public override void Load()
    {
        ClearItems();
        foreach (var buff in BaseView2.ShownPlayer.Buffs.GetBuffs())
        {
            string name = string.Empty;
            if (buff.Descriptor != null)
            {
                name = string.Format("{0}", AstroLordsLocalization.getValue(buff.Descriptor.localizedName));
            }
            else
            {
                // A buff without a descriptor still gets a row, with an empty name.
                Debug.LogError("Buff descriptor is null");
            }
            // The value combines the buff's multiplier and addition through
            // BuffsContainer.GetValue.
            string value = string.Format("{0}", BuffsContainer.GetValue(buff.Config.Multiplier, buff.Config.Addition));
            SpawnPanel(buff.Descriptor, name, null, value, null, null);
        }

        if (_totalBuffs != null)
        {
            _totalBuffs.text = string.Format("{0}", BaseView2.ShownPlayer.Buffs.BuffsCount);
        }

        if (gameObject.GetComponent<UIGrid>() != null)
        {
            gameObject.GetComponent<UIGrid>().repositionNow = true;
        }
        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().repositionNow = true;
        }
    }

}
