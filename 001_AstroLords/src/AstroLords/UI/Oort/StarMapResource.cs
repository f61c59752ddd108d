/*
 * Describes one star map entry as a serializable pair of normal and zoomed prefabs with their
 * entity types, plus hidden runtime data such as radius, starbase details and location infos.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Base;
using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    [Serializable]
	public class StarMapResource
	{
        /// <summary>
        /// Reads and writes the normal prefab's local position, so the prefab must be assigned
        /// before this is used.
        /// </summary>
        public Vector3 location
        {
            get { return prefab.localPosition; }
            set { prefab.localPosition = value; }
        }

        [HideInInspector]
		public CustomSectorEntity customSector;

		public Transform prefab;
		public Transform zoomedPrefab;

        public StarMapEntity type = StarMapEntity.UNKNOWN;
        public StarMapEntity zoomedType = StarMapEntity.UNKNOWN;

        [HideInInspector]
        public StarMapEntity zoomedStarbaseType = StarMapEntity.UNKNOWN;
        /// <summary>
        /// Starts empty for each instance; an index added twice is stored only once.
        /// </summary>
        [HideInInspector]
        public HashSet<int> zoomedStarbaseDamagedCannons = new HashSet<int>();
        
        [HideInInspector]
        public float radius;

        [HideInInspector]
        public BaseLocationInfo locationInfo;
        [HideInInspector]
        public BaseLocationInfo zoomedLocationInfo;
	}
}
