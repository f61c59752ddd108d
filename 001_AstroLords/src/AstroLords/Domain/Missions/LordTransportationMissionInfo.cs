/*
 * Models a mission that moves lords to a base destination. The base class parses its own fields
 * first, then the lord ids and the transport status are read from the payload. Every status-based
 * property reads that one status: in progress, returning, moving, can reject and the result. The
 * lord list is built from the ids and the mission's user name.
 */
using System.Collections.Generic;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Missions
{
	public class LordTransportationMissionInfo : MissionWithBaseDestination
	{
		public long[] lordIds;

		public LordTransportationStatus status;

		public LordTransportationMissionInfo(Astrolords.Datatypes.CommandData data) : base(data)
		{
		}

		public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
		{
			base.ApplyCommandData(data);

			// The status arrives as an integer and is converted to the enum.
			status = EnumUtils.parse<LordTransportationStatus>(data.GetInt("status"));
			// Only the ids are stored; LordInfo objects are resolved later, when Lords is read.
			lordIds = ArrayUtils.convertArrayListTo<long>(data.GetArray("lords"));
		}

		public override MissionResultStatus resultStatus
		{
			get
			{
				// Only the MOVING_TO_DESTINATION and RETURNING states count as still running; every other status
				// reads as success, because a transport cannot fail.
				if (status == LordTransportationStatus.MOVING_TO_DESTINATION || status == LordTransportationStatus.RETURNING)
				{
					return MissionResultStatus.IN_PROGRESS;
				}
				return MissionResultStatus.RESULT_SUCCESS;
			}
		}

		public override FilterMissionFlags filterType
		{
			get
			{
				return handleFilter(FilterMissionFlags.LordTransportation);
			}
		}

		public override List<LordInfo> Lords
		{
			get
			{
				// Builds a new list from the ids and owner name on every read; nothing is cached
				// here.
				return MissionInfo.GetCapsFromIds(this.lordIds, this.userName);
			}
		}

		public override bool isReturning
		{
			get
			{
				return this.status == LordTransportationStatus.RETURNING;
			}
		}

		public virtual bool CanReject
		{
		  get
		  {
			  // Same test as isInProgress: any status except FINISHED allows rejecting.
			  return this.status != LordTransportationStatus.FINISHED; 
		  }
		}

		public override bool isInProgress
		{
			get
			{
				return this.status != LordTransportationStatus.FINISHED;
			}
		}

		protected override object customStatus
		{
			get
			{
				return this.status;
			}
		}

		public override bool isMovingToDestination
		{
			get
			{
				return this.status == LordTransportationStatus.MOVING_TO_DESTINATION;
			}
		}

		public override bool UpdatesGenerals
		{
			get
			{
				return true;
			}
		}

		public override bool UpdatesDiplomacy
		{
			get
			{
				return false;
			}
		}

		public override List<LordInfo> GetLords()
		{
			return Lords;
		}

		public override bool CapsStateSaved
		{
			get
			{
				return false;
			}
		}
	}
}
