/*
 * Registered for the game-over type, but it reads nothing from its payload and does nothing when
 * executed; both fields keep their initial values.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Battle;
using AstroLords.Domain;
using AstroLords.Player;
using Battle.BattleEvents;
using UnityEngine;

namespace Battle.BattleEvents
{
	public class EventGameOver : BattleEvent
	{
		readonly bool _winner;
		readonly List<GameOverPlayer> playersList = new List<GameOverPlayer> ();

		public EventGameOver (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
		}

		public override void Execute ()
		{
		}

	}
}
