/*
 * Holds one starbase level: its access level plus the radar and cannon slot keys it unlocks, which
 * StarbaseConfig scans to find a slot's level. Either list stays empty when its key is absent from
 * the data.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Config
{
    public class StarbaseLevelInfo : DomainObject
    {
        public readonly List<int> radarSlotsIndexes;
        public readonly List<int> cannonsIndexes;
        public readonly int accessLevel;


        public StarbaseLevelInfo(CommandData data, int accessLevel)
        {
            this.accessLevel = accessLevel;

            radarSlotsIndexes = new List<int>();
            if (data.ContainsKey("radarSlotsIndexes"))
                radarSlotsIndexes = ListUtils.convertArrayListToList<int>(data.GetArray("radarSlotsIndexes"));

            cannonsIndexes = new List<int>();
            if (data.ContainsKey("cannonsIndexes"))
                cannonsIndexes = ListUtils.convertArrayListToList<int>(data.GetArray("cannonsIndexes"));
        }

    }
}
