/*
 * Parses a robbery mission result that has single and list forms of attacker and defender info
 * under "users", plus an optional battle id and start time. The two calculate methods then fill
 * the mutable totals (spent, exp, microchips, robbed) from the side that concerns the viewer. Each
 * method resets those totals first, so a later call replaces the earlier figures rather than
 * adding to them.
 */
using System;
using AstroLords.Services;
using AstroLords.Player;
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	public class RobberyMissionResult : BaseMissionResult
	{
		public int exp;
		public int microchips;
		public SpentResult spent;
		public RobbedResult robbed;
		public string artId;
		public string impId;

		public string battleId;

		public readonly RobberyMissionDefenderInfo defender;

		public readonly List<RobberyMissionDefenderInfo> defenders;
		public readonly RobberyMissionAttackerInfo attacker;
		public readonly List<RobberyMissionAttackerInfo> attackers;
		public readonly long BattleStartTime;

		public RobberyMissionResult(CommandData data) : base(data)
		{
			CommandData users = data.GetCommandData("users");
			//Defender
			defender = CommandDataUtils.getTypeOrNull<RobberyMissionDefenderInfo>(users, "defender"); //need users
			defenders = CommandDataUtils.convertArrayToList<RobberyMissionDefenderInfo>(users, "defenders");

			//Attacker
			attacker = CommandDataUtils.getTypeOrNull<RobberyMissionAttackerInfo>(users, "attacker"); //need users
			attackers = CommandDataUtils.convertArrayToList<RobberyMissionAttackerInfo>(users, "attackers");

			//Battle id
			if (data.ContainsKey("battleId"))
			{
				battleId = data.GetString("battleId");
			}

			if (data.ContainsKey("startTime"))
			{
				BattleStartTime = data.GetLong("startTime");
			}
			else
			{
				// A value of -1 marks a result that came without a start time.
				BattleStartTime = -1;
			}
		}

		/// <summary>
		/// Transfigures data in result according to accessory.
		/// </summary>
		public void calculateStatisticsForAccessory(MissionAccessory accessory, string missionOwner)
		{
			spent = new SpentResult();

			exp = 0;
			microchips = 0;

			robbed = new RobbedResult();

			switch (accessory)
			{
				case MissionAccessory.OWN:
					CalculateForAttacker(attacker);
					break;

				// For a union mission, the method uses the first attacker whose name matches the
				// shown user name. If none matches, it falls back to the main attacker.
				case MissionAccessory.UNION:
					foreach (var item in attackers)
					{
						if (item.username.Equals(global::Assets.Scripts.AstroLords.Config.AppGlobalVariables.getUIStrategy.getShowedUserName))
						{
							CalculateForAttacker(item);
							return;
						}
					}

					CalculateForAttacker(attacker);
					break;

				// For an incoming attack, spent entities and exp come from the defender's lords.
				// Robbed amounts are summed over every attacker in the list, plus the main
				// attacker when present.
				case MissionAccessory.INCOMING_ATTACK:
					CalculateSpendAndExp(defender.lords);

					foreach (var item in attackers)
					{
						robbed = item.SummarizeRobbed(robbed);
					}

					if (attacker != null) robbed = attacker.SummarizeRobbed(robbed);

					microchips = defender.microchips;

					break;


				default:
					break;
			}
		}

		/// <summary>
		/// Transfigures data in result according to user in users.
		/// </summary>
		public void calculateStatisticsForSupport(string userName)
		{
			spent = new SpentResult();

			exp = 0;
			microchips = 0;

			robbed = new RobbedResult();

			// Only the first defender whose name equals userName is counted. If none matches, the
			// totals stay at their reset values.
			foreach (var item in defenders)
			{
				if (item.username.Equals(userName))
				{
					CalculateSpendAndExp(item.lords);

					if (attacker != null) robbed = attacker.SummarizeRobbed(robbed);

					microchips = item.microchips;

					break;
				}
			}
		}

		private void CalculateForAttacker(RobberyMissionAttackerInfo user)
		{
			CalculateSpendAndExp(user.lords);

			robbed = user.SummarizeRobbed(robbed);

			artId = user.artId;

			impId = user.impId;

			microchips = user.microchips;
		}

		/// <summary>
		/// Sums spent entities and earned exp over the lords, skipping lords marked unknown. For
		/// example, lords with 100 and 50 exp plus an unknown one with 30 add 150.
		/// </summary>
		private void CalculateSpendAndExp(List<MissionResutLordInfo> lords)
		{
			foreach (var item in lords)
			{
				//Unknow lord excluded
				if (item.IsUnknown) continue;

				spent.SpentContainer.Add(item.spent.SpentContainer);

				exp += item.ernedExp;
			}
		}
	}
}
