/*
 * Requests moving lords from one of the player's bases to another. The source base is stored as
 * the shared baseId, and the cost is Deuterium plus microchips as for other lord missions.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
	public class MissionCreateLordsRelocation : MissionCreateWithConsumptionCommand
	{
		private readonly long _destinationBaseId;
		private readonly IEnumerable<long> _lordIds;
		
		public MissionCreateLordsRelocation(long sourceBaseId, long destinationBaseId, IEnumerable<long> lordIds, bool accelerated, int summConsumption)
			: base(sourceBaseId, accelerated, ServerCommand.MissionCreateLordsRelocation, summConsumption)
		{
			_destinationBaseId = destinationBaseId;
			_lordIds = lordIds;
		}

		public override MissionType missionType
		{
			get
			{
				return MissionType.LORDS_RELOCATION;
			}
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			// The base call writes this same value again under "baseId".
			data.SetLong("sourceBaseId", baseId);
			data.SetLong("destinationBaseId", _destinationBaseId);
			data.SetArray("lords", _lordIds.ToArrayList());
			base.DoPrepareRequest(data);
		}

		protected override AstroLords.Services.Response DoProcessResponse(CommandData data)
		{
			// Delegates only, so the reply is a plain MissionCreateResponse.
			return base.DoProcessResponse(data);
		}
	}
}
