/*
 * Requests a capture mission against an empty asteroid given by a string id. On top of the shared
 * mission fields it sends only the asteroid id and the lord ids.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
	public class MissionCreateCaptureEmptyAsteroidCommand : MissionCreateWithConsumptionCommand
	{
		private readonly string _asteroidId;
		private readonly IEnumerable<long> _lordIds;

		public MissionCreateCaptureEmptyAsteroidCommand(long baseId, bool accelerated, string asteroidId, IEnumerable<long> lordIds, int summConsumption)
			: base(baseId, accelerated, ServerCommand.MissionCreateCaptureEmptyAsteroid, summConsumption)
		{
			_asteroidId = asteroidId;
			_lordIds = lordIds;
		}

		public override MissionType missionType
		{
			get
			{
				return MissionType.CAPTURE_EMPTY_ASTEROID;
			}
		}

		/// <summary>
		/// The base call then adds "baseId" and "accelerated", because
		/// MissionCreateWithConsumptionCommand does not override this method.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("asteroidId", _asteroidId);
			data.SetArray("lords", _lordIds.ToArrayList());

			base.DoPrepareRequest(data);
		}
	}
}
