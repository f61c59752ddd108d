/*
 * Shows one statistics category: a localized title and one buff slot for each buff. Build creates
 * a ProfileStatisticsBuffSlot child per buff under the table and sets the category button's target
 * to the given parent. ToggleItem gives access to the ProfileToggleItem on that button.
 */
using AstroLords.Domain;
using AstroLords.Domain.Artefacts;
using AstroLords.Domain.Battles;
using AstroLords.Domain.Charts;
using AstroLords.Domain.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Government;
using AstroLords.Domain.LoadingScreen;
using AstroLords.Domain.Modifiers;
using AstroLords.Domain.Payment;
using AstroLords.Domain.Planets;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using System.Collections.Generic;
using UnityEngine;

public class ProfileCategorySlot : MonoBehaviour
{
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private ProfileStatisticsBuffSlot _slotprefab;
    [SerializeField]
    private UIButtonMessage _btn;

    [SerializeField]
    private UILabel _categoryName;

    /// <summary>
    /// The title is looked up with the key "statistics_{0}_title", where the config name fills the
    /// placeholder.
    /// </summary>
    public void Build(StatInfo statInfo, GameObject parent)
    {
        CreateElements(statInfo.buffs);
        _btn.target = parent;
        _categoryName.text = AstroLordsLocalization.getFormat("statistics_{0}_title", statInfo.config.name);
    }

    /// <summary>
    /// Adds children to the table without removing existing ones, then repositions once after all
    /// are built.
    /// </summary>
    private void CreateElements(List<StatBuffInfo> buffs)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            var item = NGUITools.AddChild(_table.gameObject, _slotprefab.gameObject)
                .GetComponent<ProfileStatisticsBuffSlot>();
            item.Build(buffs[i]);
        }
        _table.Reposition();
    }

    private void ClearTable()
    {
        for (int i = 0; i < _table.gameObject.transform.GetChildCount(); i++)
        {
            Destroy(_table.gameObject.transform.GetChild(i).gameObject);
        }
        _table.Reposition();
    }

    /// <summary>
    /// Reads the ProfileToggleItem from the button on each access; nothing is cached.
    /// </summary>
    public ProfileToggleItem ToggleItem
    {
        get { return _btn.GetComponent<ProfileToggleItem>(); }
    }
}
