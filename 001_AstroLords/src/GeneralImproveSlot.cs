/*
 * Declares a component whose Start and Update hooks both have empty bodies. Attaching it to a
 * GameObject adds no behaviour of its own.
 */
using Astrolords.Datatypes;
using Astrolords.Expressions;
using AstroLords.Beans;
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
using AstroLords.Domain.Plugins;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Tutorial;
using AstroLords.Domain.UI;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using UnityEngine;


public class GeneralImproveSlot : MonoBehaviour
{

	void Start () {
	
	}
	
	void Update () {
	
	}
}
