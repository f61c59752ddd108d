/*
 * Places cannon views into a starbase model's weapon slots. It creates one view per cannon model
 * up to weaponsCount, uses a destroyed-weapon object for broken cannons, and resets each view to
 * its slot's origin. Show passes this view's own slot list to SetupWeapons, which is public and
 * static, so any list of slots can be filled the same way.
 */
using System.Collections.Generic;

using UnityEngine;

using AstroLords.Base;
using AstroLords.Base.Buildings.Starbase;
using Assets.Scripts.Base;

public class StarbaseWeaponsView : MonoBehaviour {
	[SerializeField]
	List<Transform> _weaponParents;
	public List<Transform> WeaponParents {
		get {
			return _weaponParents;
		}
	}

	public void Show(IEnumerable<IReadonlyStarbaseCannonModel> weaponModels, int weaponsCount, bool small, bool isAlien) {
		SetupWeapons(_weaponParents, weaponModels, weaponsCount, small, isAlien);
	}

	public static void SetupWeapons(List<Transform> weaponParents, IEnumerable<IReadonlyStarbaseCannonModel> weaponModels, int weaponsCount, bool small, bool isAlien) {
		int weaponIndex = 0;
		foreach (var weaponModel in weaponModels) {
			// Cannon models past weaponsCount are ignored.
			if (weaponIndex >= weaponsCount) {
				break;
			}

			StarbaseWeaponView weaponView;
			if (!weaponModel.broken) {
				weaponView = CommonResourceContainer.CreateStarbaseWeapon(weaponIndex, small, isAlien);
			} else {
				weaponView = CommonResourceContainer.CreateStarbaseDestroyedWeaponGameObject();
			}

			// The CannonActivity component is destroyed on each created view, so that behaviour
			// does not run on these cannons.
			CannonActivity cannonActivity = weaponView.GetComponentInChildren<CannonActivity>();
			Object.Destroy(cannonActivity);

			// Views beyond the number of slots stay unparented but still get their transforms
			// reset.
			if (weaponParents.Count > weaponIndex) {
				weaponView.transform.parent = weaponParents[weaponIndex];
			}

			weaponView.transform.localScale = Vector3.one;
			weaponView.transform.localPosition = Vector3.zero;
			weaponView.transform.localRotation = Quaternion.identity;

			weaponIndex++;
		}
	}
}
