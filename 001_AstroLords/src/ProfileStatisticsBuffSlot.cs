/*
 * Shows one statistics buff: its value, icon and localized description, plus a ProfileStatBuffPair
 * row for each linked value. After adding the rows it lays out its own table. It then sends
 * "Reposition" to its ancestors so parent tables can adjust to the new height.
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
using UnityEngine;

public class ProfileStatisticsBuffSlot : MonoBehaviour
{
    [SerializeField]
    private ProfileStatBuffPair _slotprefab;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private UILabel _buffValue;
    [SerializeField]
    private UILabel _buffName;
    [SerializeField]
    private UISlicedSprite _icon;

    public void Build(StatBuffInfo buffInfo)
    {
        _buffValue.text = buffInfo.getBuffValue;
        _icon.spriteName = buffInfo.statisticsCategoryPicture;
        // The description is looked up with the key "predicate_{0}_description", where the buff
        // name fills the placeholder.
        _buffName.text = AstroLordsLocalization.getFormat("predicate_{0}_description", buffInfo.name);
        for (int i = 0; i < buffInfo.links.Count; i++)
        {
            var item = NGUITools.AddChild(_table.gameObject, _slotprefab.gameObject)
                .GetComponent<ProfileStatBuffPair>();
            item.Build(buffInfo.links[i].getBuffValue, buffInfo.links[i].getTitle);
        }
        _table.Reposition();
        // DontRequireReceiver lets the message go unanswered without an error when no ancestor has
        // a Reposition method.
        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
    }
}
