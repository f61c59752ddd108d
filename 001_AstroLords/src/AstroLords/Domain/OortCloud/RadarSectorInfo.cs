/*
 * Client state for one radar hex: its index and grid position, server id, the entities inside it,
 * and the explored, inspected, inspecting and selected flags. Item changes, merges and flag
 * setters raise isChanged, which RadarInfo.getChangedSectors collects and clears. When nebulas are
 * added, the one with the highest priority becomes the sector's nebula. Its per-type containers
 * are then pushed onto every CustomSectorEntity in the sector, so custom models follow the
 * dominant nebula.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;

namespace AstroLords.Domain.OortCloud
{
    [Serializable]
    public class RadarSectorInfo
    {
        public readonly int index;
        public readonly List<SectorEntity> items;
        public readonly int x;
        public readonly int y;
        public long id;
        public bool isChanged;

		private bool _explored;
        private bool _inspected;
		private bool _isSelected;
        private bool _inspecting;
		private NebulaInfo _nebulaItem;

        /// <summary>
        /// Leaves x and y at zero; only the command-data constructor derives them from the index.
        /// </summary>
        public RadarSectorInfo(int id, int index)
        {
            this.id = id;
            this.items = new List<SectorEntity>();
            this.index = index;
        }

        /// <summary>
        /// Chains to the plain constructor with -1 for id and index. It then overwrites index from
        /// the data, converts it to grid coordinates through OortUtils.sectorPositionByIndex
        /// truncated to integers, and merges the rest of the data.
        /// </summary>
        public RadarSectorInfo(CommandData data) : this(-1, -1)
        {
            index = data.GetInt("index");
            Vector2 coord = OortUtils.sectorPositionByIndex(index);
            x = (int)coord.x;
            y = (int)coord.y;
            MergeCommandData(data, 0);
        }

        public string formatedIndex
        {
            get
            {
                // Yields an empty string for the -1 index of sectors built without one.
                return index != -1 ? index.ToString() : string.Empty;
            }
        }

        public SectorEntity selectedItem
        {
            get
            {
                // Picks the item at OortModel2's selected position only when this sector is the
                // selected hex and that position is set and within the list; otherwise, including
                // when there is no OortModel2 instance, the result is null. Example: selected hex
                // 5 and item 2 on sector 5 with three items returns items[2]; with two items it
                // returns null.
                return items == null ||
                    OortModel2.Instance == null ||
                    OortModel2.Instance.SelectedHexInd != index ||
                    OortModel2.Instance.SelectedItemInHexInd == -1 ||
                    items.Count <= OortModel2.Instance.SelectedItemInHexInd ? null : items[OortModel2.Instance.SelectedItemInHexInd];
            }
        }

        //update this object with new data from server
        public void MergeCommandData(CommandData data, int radarRange)
        {
            // Replaces id and both flags from the server; a missing i or e key resets its flag to
            // false rather than keeping the old value.
            id = data.GetInt("id");
            this.isChanged = true;
            this.inspected = data.ContainsKey("i") ? data.GetBool("i") : false;
            this.explored = data.ContainsKey("e") ? data.GetBool("e") : false;
        }

        public void UpdateAllCustomItems()
        {
            // Re-fetches each custom entity's container from the current dominant nebula, or
            // clears it when there is none.
            var customItems = ListUtils.filterByType<CustomSectorEntity>(items);
            foreach (var customItem in customItems)
            {
                customItem.nebulaContainer = _nebulaItem == null ? null : _nebulaItem.nebulaContainerByType(customItem.type);
            }
        }

        public void AddItem(SectorEntity item)
        {
            items.Add(item);
            if (item is NebulaInfo)
            {
                // Two-step choice of the dominant nebula. This line switches only if a nebula is
                // already held and the new priority is strictly higher; the next adopts the new
                // one when none was held. With priorities 2, then 5, then 5, the second nebula
                // wins and the third does not replace it.
                _nebulaItem = _nebulaItem != null && (item as NebulaInfo).priority > _nebulaItem.priority ? (item as NebulaInfo) : _nebulaItem;
                _nebulaItem = _nebulaItem == null ? item as NebulaInfo : _nebulaItem;


            }
            if (item is NebulaInfo)
            {
                UpdateAllCustomItems();
            }
            isChanged = true;
            // A newly added custom entity gets its container at once; custom entities already
            // present are refreshed only when a nebula arrives.
            if (item is CustomSectorEntity)
            {
                (item as CustomSectorEntity).nebulaContainer = _nebulaItem == null ? null : _nebulaItem.nebulaContainerByType(item.type);
            }
        }

        public void RemoveItemAt(int index)
        {
            // The index parameter is a position in items, not the sector's index field.
            items.RemoveAt(index);
            isChanged = true;
        }

        public void RemoveItem(SectorEntity item)
        {
            // Removing a nebula here leaves it as the dominant nebula; ClearFromNebula is the
            // separate step that resets it.
            items.Remove(item);
            isChanged = true;
        }

	    public void ClearFromNebula()
	    {
	        // Drops the dominant nebula without touching items, already assigned containers or
	        // isChanged. Custom entities added afterwards get a null container until another
	        // nebula is added.
	        _nebulaItem = null;
	    }

        public void RemoveItems(OortEntityType type)
        {
            // Walks backwards so RemoveAt does not shift items not yet checked. isChanged is
            // raised even when nothing matched.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].type != type)
                {
                    continue;
                }
                items.RemoveAt(i);
            }
            isChanged = true;
        }

        public bool explored
        {
            get
            {
                return _explored;
            }
            set
            {
                _explored = value;
                isChanged = true;
            }
        }

        public bool inspected
        {
            get
            {
                return _inspected;
            }
            set
            {
                _inspected = value;
                isChanged = true;
            }
        }

        public bool inspecting
        {
            get
            {
                return _inspecting;
            }
            set
            {
                _inspecting = value;
                isChanged = true;
            }
        }

        public bool isSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                isChanged = true;
            }
        }

        /// <summary>
        /// True when any item has any of the given types; with no types given it returns false.
        /// </summary>
        public bool containsItem(params OortEntityType[] types)
        {
            foreach (SectorEntity item in items)
            {
                foreach (OortEntityType type in types)
                {
                    if (item.type == type)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool containsItem(OortEntityType type)
        {
            foreach (SectorEntity item in items)
            {
                if (item.type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first item of the type cast to T. The caller must choose a T that matches
        /// that item's class, since the cast throws InvalidCastException otherwise.
        /// </summary>
        public T getItem<T>(OortEntityType type) where T : SectorEntity
        {
            foreach (SectorEntity item in items)
            {
                if (item.type == type)
                {
                    return (T)item;
                }
            }
            return null;
        }

        public int countAsteroids
        {
            get
            {
                int count = 0;
                foreach (SectorEntity item in items)
                {
                    if (!isAsteroid(item.type))
                    {
                        continue;
                    }
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Counts everything except nebulas, so asteroids, custom entities and all other types
        /// count.
        /// </summary>
        public int countActiveItems
        {
            get
            {
                int count = 0;
                foreach (SectorEntity item in items)
                {
                    if (item.type == OortEntityType.NEBULA)
                    {
                        continue;
                    }
                    count++;
                }
                return count;
            }
        }

        private bool isAsteroid(OortEntityType type)
        {
            // Only these six asteroid types count; NEBULA and any other type do not.
            return type == OortEntityType.ALIEN_ASTEROID ||
                type == OortEntityType.ALLY_ASTEROID ||
                type == OortEntityType.EMPTY_ASTEROID ||
                type == OortEntityType.ENEMY_ASTEROID ||
                type == OortEntityType.USER_ASTEROID ||
                type == OortEntityType.NEUTRAL_ASTEROID;
        }

    }
}
