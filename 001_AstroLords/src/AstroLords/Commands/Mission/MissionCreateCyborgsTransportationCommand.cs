/*
 * Requests moving cyborgs from one base to another, sending each cyborg type and quantity as its
 * own entry. It uses the id-only base constructor, so the shared baseId and accelerated fields
 * keep their defaults. The source base and the moved cyborgs are reported through getBaseId and
 * getChangedResources instead.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Services;

namespace AstroLords.Commands.Mission
{
    public sealed class MissionCreateCyborgsTransportationCommand : MissionCreateCommand, IChangedResourcesCommand, IChangedResourcesOnBaseCommand
    {
        public readonly long sourceBaseId;
        public readonly long destinationBaseId;
        public readonly List<ResourceInfo> cyborgs;
        public readonly bool improved;

        public MissionCreateCyborgsTransportationCommand(long sourceBaseId, long destinationBaseId, List<ResourceInfo> cyborgs, bool improved)
            : base(ServerCommand.MissionCreateCyborgsTransportation)
        {
            this.sourceBaseId = sourceBaseId;
            this.destinationBaseId = destinationBaseId;
            this.cyborgs = cyborgs;
            this.improved = improved;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("sourceBaseId", sourceBaseId);
            data.SetLong("destinationBaseId", destinationBaseId);
            data.SetBool("improved", improved);
            // Each ResourceInfo becomes a block with its type as an int and its quantity. An empty
            // list sends an empty "cyborgs" array.
            ArrayList cyborgsData = new ArrayList();
            foreach (var cyborgInfo in cyborgs)
            {
                var c = new CommandData();
                c.SetInt("type", (int)cyborgInfo.type);
                c.SetInt("quantity", cyborgInfo.quantity);
                cyborgsData.Add(c);
            }

            data.SetArray("cyborgs", cyborgsData);
        }

        public override long getBaseId { get { return sourceBaseId; } }

        /// <summary>
        /// Returns the same list passed to the constructor, so the changed resources are exactly
        /// the cyborgs, with no Deuterium entry.
        /// </summary>
        public override List<ResourceInfo> getChangedResources { get { return cyborgs; } }
    }
}
