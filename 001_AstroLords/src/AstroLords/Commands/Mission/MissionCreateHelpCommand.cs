/*
 * Requests a support mission that sends lords to help another player's base for a set assistance
 * time. Microchip consumption and the acceleration cost come from
 * MissionCreateWithConsumptionCommand.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
	public class MissionCreateHelpCommand : MissionCreateWithConsumptionCommand
	{
		readonly MissionDestinationBaseInfo _destination;
		private readonly int _retreatPercentage;
		private readonly IEnumerable<long> _lordIds;
		private readonly long _assistanceTime;

		public MissionCreateHelpCommand(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, long assistanceTime, int summConsumption)
			: base(baseId, accelerated, ServerCommand.MissionCreateHelp, summConsumption)
		{
			_destination = destianation;
			_retreatPercentage = retreatPercentage;
			_lordIds = lordIds;
			_assistanceTime = assistanceTime;
		}

		public override MissionType missionType
		{
			get
			{
				return MissionType.SUPPORT;
			}
		}

		/// <summary>
		/// Unlike capture and robbery, the destination block carries no playerType, and both the
		/// retreat percentage and the assistance time come from the caller.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data)
		{
			var destination = new CommandData();
			destination.SetString("username", _destination.username);
			destination.SetLong("baseId", _destination.destinationBase.id);

			data.SetCommandData("destination", destination);
			data.SetInt("retreatPercentage", _retreatPercentage);
			data.SetArray("lords", _lordIds.ToArrayList());
			data.SetLong("assistanceTime", _assistanceTime);
			
			base.DoPrepareRequest(data);
		}

		/// <summary>
		/// Only delegates, so the reply is a plain MissionCreateResponse over the inner data block,
		/// with missionId already set.
		/// </summary>
		protected override Response DoProcessResponse(CommandData data)
		{
			return base.DoProcessResponse(data);
		}
	}
}
