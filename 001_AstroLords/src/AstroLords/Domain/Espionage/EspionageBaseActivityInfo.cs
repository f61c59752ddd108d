/*
 * Spy presence of one player at one base. The player name is upper-cased, the player type is
 * parsed from an integer through EnumUtils, and the nested "base" data is wrapped in BaseInfo. The
 * parameterless constructor leaves every field at its default.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Espionage
{
	/// <summary>
	/// Information about spy activity in one target base.
	/// </summary>
	public class EspionageBaseActivityInfo : DomainObject
	{
		public readonly string playerName;
        public readonly PlayerType playerType;
		public readonly int spies;
		public readonly BaseInfo baseInfo;
		
		public EspionageBaseActivityInfo () 
		{

		}

		public EspionageBaseActivityInfo(CommandData data)
		{
			playerName = data.GetString ("playerName").ToUpper ();
			spies = data.GetInt ("spies");
		    playerType = EnumUtils.parse<PlayerType>(data.GetInt("playerType"));
		    baseInfo = new BaseInfo(data.GetCommandData("base"));
		}
	}
}
