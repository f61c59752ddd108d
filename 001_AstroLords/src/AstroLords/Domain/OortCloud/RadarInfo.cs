/*
 * Holds a radar view of the Oort cloud as a map from sector index to RadarSectorInfo, plus
 * timestamps of the last local and dynamic content refresh. Lookups scan the map linearly by id or
 * coordinates, or go straight to it by index. getChangedSectors both reports and clears change
 * flags. Changing the radar range empties the map, so sectors must be filled again afterwards.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
    [Serializable]
    public class RadarInfo
    {
        private int _radarRange;

        public float lastUpdatedLocalContentTime;
        public float lastUpdatedDynamicContentTime;

        public readonly Dictionary<int, RadarSectorInfo> sectorsMap;

        public RadarInfo(float oortUpdateTimeInSeconds)
        {
            // Starting both timestamps at minus the update interval means that at time zero a full
            // interval has already passed since the last update.
            lastUpdatedLocalContentTime = -oortUpdateTimeInSeconds;
            lastUpdatedDynamicContentTime = -oortUpdateTimeInSeconds;
            sectorsMap = new Dictionary<int, RadarSectorInfo>();
        }

        /// <summary>
        /// Reads the same field as radarRange; only radarRange can set it.
        /// </summary>
        public int RadarRange
        {
            get { return _radarRange; }
        }

        public RadarSectorInfo getSector(long sectorId)
        {
            // Linear scan over all sectors, returning the first with a matching id or null;
            // getSectorById does the same.
            foreach (RadarSectorInfo sector in sectorsMap.Values)
            {
                if (sector.id == sectorId)
                {
                    return sector;
                }
            }
            return null;
        }

        public RadarSectorInfo getSectorByIndex(int index)
        {
            if (sectorsMap.ContainsKey(index))
            {
                return sectorsMap[index];
            }

            return null;
        }

        public RadarSectorInfo getSectorById(long id)
        {
            foreach (RadarSectorInfo sector in sectorsMap.Values)
            {
                if (sector.id == id)
                {
                    return sector;
                }
            }
            return null;
        }

        public RadarSectorInfo getSectorByCoord(Vector2 coord)
        {
            foreach (RadarSectorInfo sector in sectorsMap.Values)
            {
                // Compares integer sector coordinates with the float components exactly, so only
                // whole-number coordinates can match.
                if (sector.x == coord.x && sector.y == coord.y)
                {
                    return sector;
                }
            }
            return null;
        }

        /// <summary>
        /// Reading this property has a side effect: each changed sector's flag is cleared as it is
        /// collected, so a second read right after returns an empty list.
        /// </summary>
        public IEnumerable<RadarSectorInfo> getChangedSectors
        {
            get
            {
                List<RadarSectorInfo> sectors = new List<RadarSectorInfo>();

                foreach (RadarSectorInfo sector in sectorsMap.Values)
                {
                    if (!sector.isChanged)
                    {
                        continue;
                    }
                    sector.isChanged = false;
                    sectors.Add(sector);
                }

                return sectors;
            }
        }

        public IEnumerable<RadarSectorInfo> sectors
        {
            get { return sectorsMap.Values; }
        }

        public List<RadarSectorInfo> getListSectors
        {
            get { return DictionaryUtils.convertToList(sectorsMap); }
        }

        public int radarRange
        {
            get
            {
                return _radarRange;
            }
            set
            {
                // Setting the same value keeps the sectors. Any different value, including zero,
                // clears the whole map.
                if (_radarRange == value)
                {
                    return;
                }
                _radarRange = value;
                sectorsMap.Clear();
            }
        }
    }
}
