/*
 * Carries the settings for creating a battle and turns them into a CreateTeam server command.
 */
using Astrolords.Datatypes;
using Assets.Scripts.Common;
using System;

namespace Assets.Scripts.Client.Data.Arena
{
	public class CreateBattleRequest
	{
		public string BattleName { get; set; }
		public string Password { get; set; }
		public int BotCount { get; set; }
		public RespawnableMode Respawn { get; set;}
		public int PeopleLimit { get; set; }
		public int CreaditBet { get; set; }
		public GameMode Mode { get; set; }
		public BattleType Type { get; set; }
		public int LordId { get; set; }
        public bool Alien { get; set; }
		public Boolean IsFromServer { get; set;}

		public CommandData ToCommandData()
		{
			return AddBattleData(new CommandData(Astrolords.Datatypes.ServerCommand.CreateTeam));
		}

		/// <summary>
		/// Writes only the respawn mode, people limit, bet, mode, type and alien flag, with enums
		/// sent as their int values. Name, password, bot count, lord id and IsFromServer are not
		/// written here.
		/// </summary>
		private CommandData AddBattleData(CommandData result)
		{
			result.SetInt("respawnable", (int) Respawn);
			result.SetInt("peopleLimit", PeopleLimit);
			result.SetInt("bet", CreaditBet);
			result.SetInt("mode", (int)Mode);
			result.SetInt("type", (int)Type);
			result.SetBool("alien", Alien);

			return result;
		}
	}
}
