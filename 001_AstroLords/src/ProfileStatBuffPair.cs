/*
 * Fills a single value-and-title label pair, used for one row of buff details.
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


public class ProfileStatBuffPair : MonoBehaviour
{
    [SerializeField]
    private UILabel _value;
    [SerializeField]
    private UILabel _name;

    /// <summary>
    /// Both strings are shown as given. Any localization is done by the caller.
    /// </summary>
    public void Build(string getBuffValue, string getTitle)
    {
        _value.text = getBuffValue;
        _name.text = getTitle;
    }
}
