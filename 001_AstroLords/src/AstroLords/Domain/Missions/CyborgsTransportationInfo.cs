/*
 * Represents a transport of cyborgs to a base. It keeps a list of resource entries from each
 * update and sums them by entity type to give pilot, worker and spy counts. The mission has no
 * failure outcome: it is in progress until the status is FINISHED and a success afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain.StarMap;
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;

namespace AstroLords.Domain.Missions
{
    public class CyborgsTransportationInfo : MissionWithBaseDestination
    {
        public CyborgsTransportationStatus status;
        public List<ResourceInfo> cyborgs;


        public CyborgsTransportationInfo(CommandData data)
            : base(data) 
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            
            status = data.GetInt("status").parse<CyborgsTransportationStatus>();

            ArrayList cyborgsArr = data.GetArray("cyborgs");
            // The list is rebuilt on every update, so entries from earlier updates are dropped.
            // The foreach casts each array element to CommandData.
            cyborgs = new List<ResourceInfo>();
            foreach (CommandData cb in cyborgsArr)
            {
                cyborgs.Add(new ResourceInfo(cb));
            }
        }

        public override MissionResultStatus resultStatus
        {
            get
            {
                // Only FINISHED gets past this branch, so a finished transport always reports
                // RESULT_SUCCESS.
                if (isInProgress)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                return MissionResultStatus.RESULT_SUCCESS;
            }
        }

        public override FilterMissionFlags filterType
        {
            get { return handleFilter(FilterMissionFlags.CyborgTransportation); }
        }

        public int GetPilotsCount
        {
            get
            {
                return GetQuantityByType(EntityType.Pilot);
            }
        }

        public int GetWorkerCount
        {
            get
            {
                return GetQuantityByType(EntityType.Worker);
            }
        }

        public int GetSpyCount
        {
            get
            {
                return GetQuantityByType(EntityType.Spy);
            }
        }

        public override bool isInProgress
        {
            get { return (status != CyborgsTransportationStatus.FINISHED); }
        }

        protected override object customStatus
        {
            get
            {
                return status;
            }
        }

        /// <summary>
        /// Adds the quantities of every entry with the given type. For example, Pilot entries of 3
        /// and 4 give 7, and no match gives 0. ApplyCommandData must have filled cyborgs first.
        /// </summary>
        private int GetQuantityByType(EntityType type)
        {
            var count = 0;
            foreach (var resource in cyborgs)
            {
                if (resource.type == type)
                {
                    count += resource.quantity;
                }
            }
            return count;
        }

        public override bool isMovingToDestination
        {
            get
            {
                return status == CyborgsTransportationStatus.MOVING_TO_DESTINATION;
            }
        }

        public override bool UpdatesGenerals
        {
            get { return false; }
        }

        public override bool UpdatesDiplomacy
        {
            get { return false; }
        }
    }
}
