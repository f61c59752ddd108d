/*
 * Holds the defending player's side of a robbery mission result, parsed from one server object.
 * The constructor first reads the scalar fields. It then turns each entry of "lords" into a lord
 * info bound to the defender's player record, creating that record when the player is not yet
 * known. Last, it reads the optional starbase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// Россыпь информации о защищавшемся игроке (лорды, имя, база и пр.)
	/// </summary>
	public class RobberyMissionDefenderInfo : DomainObject
	{
		public readonly string _username;
		public string username
		{
			get
			{
				return _username;
			}
		}
		public readonly PlayerType playerType;
		public readonly bool isWin;
		public readonly int microchips;
		public readonly List<MissionResutLordInfo> lords;
		public readonly MissionResultStarbaseInfo starbase;

		public RobberyMissionDefenderInfo()
		{

		}

		public RobberyMissionDefenderInfo(CommandData data)
		{
			_username = data.GetString("playerName").ToUpper();
			playerType = EnumUtils.parse<PlayerType>(data.GetInt("playerType"));
			isWin = data.GetBool("isWin");
			microchips = data.GetInt("microchips");

			//lords
			ArrayList lordsArray = data.GetArray("lords");

			lords = new List<MissionResutLordInfo>();
			// A subclass that returns true from ZeroLordsHackEnabled pads an empty lord list with
			// one blank entry per lord the current player owns; for example, 3 own lords give 3
			// empty entries.
			if (ZeroLordsHackEnabled && lordsArray.Count == 0)
			{
				for (int i = 0; i < PlayerModel.CurrPlayer.OwnLords.Count; i++)
				{
					lordsArray.Add(new CommandData());
				}
			}
			foreach (CommandData lordData in lordsArray)
			{
				PlayerModel defender = PlayerModel.GetPlayer(_username);
				if (defender == null)
				{
					defender = PlayerModel.AddPlayer(_username, playerType == PlayerType.ALIEN, false);
				}

				// With the debug flag set, each lord is built from empty data instead of the
				// server's entry, and only then tagged with the owner name.
				CommandData dataToAdd = DebugPanel.DebugFailToShowRobberyMissionCaptains ? new CommandData() : lordData;
				LordUtils.HackAddLordOwnerName(dataToAdd, defender.Name);

				MissionResutLordInfo resultAboutLord = new MissionResutLordInfo(dataToAdd, defender.Id);
				resultAboutLord.SetUseOnlyCaptainCalculatedBuffs();
				lords.Add(resultAboutLord);
			}


			//starbase
			starbase = CommandDataUtils.getTypeOrNull<MissionResultStarbaseInfo>(data, "starbase");
		}

		protected virtual bool ZeroLordsHackEnabled
		{
			get { return false; }
		}
	}
}
