/*
 * Builds the server request that starts a capture mission with chosen lords against another
 * player's base, and wraps the reply in a capture-specific response. Microchip consumption and the
 * acceleration cost come from MissionCreateWithConsumptionCommand.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
	public class MissionCreateCaptureCommand : MissionCreateWithConsumptionCommand
	{
		readonly MissionDestinationBaseInfo _destination;
		readonly IEnumerable<long> _lordIds;
		readonly bool _visibleForAllies;

		public MissionCreateCaptureCommand(long baseId, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies)
			: base(baseId, accelerated, ServerCommand.MissionCreateCapture, summConsumption)
		{
			_destination = destianation;
			_lordIds = lordIds;
			_visibleForAllies = visibleForAllies;
		}

		public override MissionType missionType
		{
			get
			{
				return MissionType.CAPTURE;
			}
		}

		/// <summary>
		/// Username and base id go into a nested "destination" block with playerType fixed at 0,
		/// and retreat percentage is always sent as 0 for captures.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data)
		{
			var destination = new CommandData();
			destination.SetString("username", _destination.username);
			destination.SetLong("baseId", _destination.destinationBase.id);
			destination.SetInt("playerType", 0);

			data.SetCommandData("destination", destination);
			data.SetBool("visible", _visibleForAllies);
			data.SetInt("retreatPercentage", 0);
			data.SetArray("lords", _lordIds.ToArrayList());
			base.DoPrepareRequest(data);
		}
		protected override AstroLords.Services.Response DoProcessResponse(CommandData data)
		{
			// The base call records missionId and nextUpdateData. It only reassigns its own
			// parameter, so "data" here is still the outer block and the inner block has to be
			// read again for the capture response.
			base.DoProcessResponse(data);
			return new MissionCreateCaptureResponse(this, data.GetCommandData("data"));
		}
	}
}
