/*
 * Holds an upgrade branch's building type and its per-upgrade icon names, both filled from Unity
 * serialized data and exposed read-only.
 */
using System;

using UnityEngine;

namespace BaseLogic {
	[Serializable]
	[Obsolete]
	public class BuildingUpgradeInfo {
		[SerializeField]
		EntityType _upgradeBranch;
		
		[SerializeField]
		string[] _iconsByUpgrade;
		
		public string[] IconsByUpgrade {
			get {
				return _iconsByUpgrade;
			}
		}

		public EntityType BuildingType {
			get{
				return _upgradeBranch;
			}
		}
	}
}
