/*
 * Shows a starbase as a building on the base view. It swaps in a pooled starbase model sized by
 * level and cannon state, then overlays a switching progress bar with radar, cannon and disabled
 * icons, plus a repair slider over each cannon slot. Init creates these overlays once, and Update
 * refreshes them each frame while the player is logged in; both read the same read-only starbase
 * model through the StarbaseModel cast. The overlay fields are assigned only in
 * SetStarbaseStatusIcons, so Init must run before Update touches them. It also keeps a list of
 * observers, which NotifyObservers calls with this building.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Observers.Starbase;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean.Configuration;

namespace Assets.Scripts.Base {
	public class StarbaseAsBuilding : Building, global::AstroLords.Observers.IObservable {
		[SerializeField]
		Transform _modelParent = null;

		StarbaseWeaponsView _weaponsView;

		UILabel _timeLeft;
		UISlider _switchingProgressBar;
        
        GameObject _deactivatedTip;
		GameObject _radarsBrokenIcon;
		GameObject _cannonsBrokenIcon;
		
		Dictionary<int, UISlider> _cannonsRepairProgresses = new Dictionary<int, UISlider>();

		List<global::AstroLords.Observers.IObserver> _observers = new List<global::AstroLords.Observers.IObserver>();

		/// <summary>
		/// Null when the building model is not a starbase model; SetCannonsRepairProgress and
		/// UpdateStarbaseStatusIcons check for that case.
		/// </summary>
		IReadonlyStarbaseModel StarbaseModel {
			get {
				return this.BuildingModel as IReadonlyStarbaseModel;
			}
		}

		protected override void SetBuildingModel() {
			// The weapon instances under each weapon parent are destroyed immediately, so the
			// model returned to the pool carries no cannons into its next use.
			if (_model != null) {
				if (_weaponsView != null) {
					foreach (var weaponParent in _weaponsView.WeaponParents) {
						if (weaponParent.childCount > 0) {
							DestroyImmediate(weaponParent.GetChild(0).gameObject);
						}
					}
				}

				Pool.Instance.Push(_model);
				_model = null;
			}

			// The new instance is built for the weapon count allowed at this level and for the
			// cannons that exist; the third argument picks the premium variant.
			var weaponsCount = global::Battle.StarbaseBase.GetStarbaseWeaponsCountByLevel(this.Level, StarbaseModel.BuildingType);
            var baseType = BasesConfig.BaseType.NONE;
            if (BaseView2.ShownBase != null)
                baseType = BaseView2.ShownBase.Type;

            _model =
                CommonResourceContainer.CreateStarbaseInstance(
					weaponsCount, StarbaseModel.ExistingCannons,
					this.BuildingModel.BuildingType == EntityType.StarbasePremium, BaseView2.ShownPlayer.IsAlien, true
               ).GetComponent<BuildingView>();

			_weaponsView = _model.GetComponent<StarbaseWeaponsView>();

			// Reparenting and resetting the local transform puts the model exactly at the
			// _modelParent origin, whatever transform the pooled instance had.
			_model.transform.parent = _modelParent;
			_model.transform.localPosition = Vector3.zero;
			_model.transform.localRotation = Quaternion.identity;
			_model.transform.localScale = Vector3.one;
		}

		public override void UpdateBuldingInfo(bool newAsteroid = false) {
			base.UpdateBuldingInfo(newAsteroid);
		}

		/// <summary>
		/// This empty override keeps the base class's position deserialization from running for
		/// this building.
		/// </summary>
		protected override void DeserializeBuildingPosition() {
		}

		protected override void Init() {
			base.Init();

			SetStarbaseStatusIcons();
			SetCannonsRepairProgress();
		}

		protected override void Update() {
			// Nothing runs until the player is logged in, including the base update.
			if (!BaseModel.LoggedIn) {
				return;
			}
			
			base.Update();

			UpdateStarbaseStatusIcons();
			UpdateCannosRepairProgress();
		}

		void SetStarbaseStatusIcons() {
			// A cached slider means the overlay already exists, so later calls do not create a
			// second one.
			if (_switchingProgressBar != null) {
				return;
			}

			GameObject progressBarNew = BaseResourceContainer.Instance.GetStarbaseSwitchingProgress();
			progressBarNew.transform.parent = transform;
			progressBarNew.transform.localPosition = Vector3.zero;
			GameObjectUtils.setLocalYPosition(progressBarNew, 0.7f);

			_timeLeft = GameObjectUtils.recursiveChildByName(progressBarNew, "SwitchingTime", false).GetComponentInChildren<UILabel>();
            
			_deactivatedTip = GameObjectUtils.recursiveChildByName(progressBarNew, "StarbaseDisabledTip", false);
			_radarsBrokenIcon = GameObjectUtils.recursiveChildByName(progressBarNew, "RadarsBroken", false);
			_cannonsBrokenIcon = GameObjectUtils.recursiveChildByName(progressBarNew, "CannonsBroken", false);
			_switchingProgressBar = progressBarNew.GetComponentInChildren<UISlider>();
			
			UpdateStarbaseStatusIcons();
		}
		
		void UpdateStarbaseStatusIcons() {
			// Throttled: the refresh is skipped while the previous refresh time plus the interval
			// is still ahead of the current server tick.
			if (_prevUpdateStatusIcons + _updateStatusIconsInterval > AppGlobalVariables.ServerTick) {
				return;
			}

			if (StarbaseModel == null || BaseView2.ShownPlayer.IsAlien) {
				_radarsBrokenIcon.SetActive(false);
				_cannonsBrokenIcon.SetActive(false);
				_deactivatedTip.SetActive(false);
				_switchingProgressBar.gameObject.SetActive(false);

				return;
			}

			_radarsBrokenIcon.SetActive(StarbaseModel.WorkingRadarsCount == 0);
			_cannonsBrokenIcon.SetActive(StarbaseModel.WorkingCannonsCount == 0);
			
			_deactivatedTip.SetActive(!StarbaseModel.Switch.Enabled);
			// The bar is shown only while a switch is in progress and its end time is still ahead.
			// A switch that still reports Switching after its end time leaves the bar as it was,
			// and no switch hides it.
			if (StarbaseModel.Switch.Switching && StarbaseModel.Switch.SwitchingEndTime > AppUtils.serverTick) {
				_switchingProgressBar.gameObject.SetActive(true);
				_timeLeft.text = (StarbaseModel.Switch.SwitchingEndTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
				
				long timePassed = AppGlobalVariables.ServerTick - StarbaseModel.Switch.SwitchingStartTime;
				long timeOverall = StarbaseModel.Switch.SwitchingDuration;

				// Example: a switch that started at tick 100 with duration 50, read at tick 125,
				// gives 25 / 50 = 0.5. Clamp01 keeps the result in 0..1.
				float progress = Mathf.Clamp01((float)timePassed / (float)timeOverall);
				
				_switchingProgressBar.sliderValue = progress;
			} else if (!StarbaseModel.Switch.Switching) {
				_switchingProgressBar.gameObject.SetActive(false);
			}
		}
		
		void SetCannonsRepairProgress() {
			if (StarbaseModel == null) {
				return;
			}
			
			// There is one slider per cannon index; the ContainsKey check makes repeat calls add
			// only the indices that lack one.
			for (int i = 0; i < StarbaseModel.CannonsCount; i++) {
				if (!_cannonsRepairProgresses.ContainsKey(i)) {
					GameObject progressNew = BaseResourceContainer.Instance.GetCannonRepairProgress();
					progressNew.transform.parent = transform;

					progressNew.transform.localScale = Vector3.one;
					

					// Slot names use two digits, so index 3 looks for WeaponSlot_03 among this
					// building's descendants. Without a match, the slider keeps the position it
					// got from being parented.
					GameObject weaponSlot = GameObjectUtils.recursiveChildByName(gameObject, string.Format("WeaponSlot_{0}", i.ToString("00")), false);
					if (weaponSlot != null) {
						progressNew.transform.position = weaponSlot.transform.position;
					}
					
					progressNew.transform.localRotation = Quaternion.identity;
					_cannonsRepairProgresses.Add(i, progressNew.GetComponentInChildren<UISlider>());
				}
			}
		}
		
		void UpdateCannosRepairProgress() {
			// Only indices created in SetCannonsRepairProgress are visited, so nothing runs if the
			// starbase model was null at Init.
			foreach (var i in _cannonsRepairProgresses.Keys) {
				var cannon = StarbaseModel.GetCannonByIndex(i);
				_cannonsRepairProgresses[i].gameObject.SetActive(cannon.repairing);
					
				// Progress is left unchanged when the cannon is not repairing or its repair end
				// time has passed.
				if (!cannon.repairing || cannon.GetEndRepairingTime < AppUtils.serverTick) {
					continue;
				}
				
				long timePassed = AppUtils.serverTick - cannon.GetStartRepairingTime;
				long timeOverall = cannon.GetEndRepairingTime - cannon.GetStartRepairingTime;

				// Example: a repair from tick 1000 to 1600, read at tick 1300, gives 300 / 600 =
				// 0.5.
				float progress = Mathf.Clamp01((float)timePassed / (float)timeOverall);
				
				_cannonsRepairProgresses[i].sliderValue = progress;
			}
		}

		#region Observer

		#region IObservable implementation

		public void AddObserver(global::AstroLords.Observers.IObserver observer) {
			// Duplicates are ignored, so one observer is never notified twice in a single
			// NotifyObservers call.
			if (_observers.Contains(observer)) {
				return;
			}

			_observers.Add(observer);
		}

		public void RemoveObserver(global::AstroLords.Observers.IObserver observer) {
			_observers.Remove(observer);
		}

		public virtual void NotifyObservers() {
			// Walking backwards lets an observer remove itself inside UpdateData without shifting
			// the entries still to be visited.
			for (int i = _observers.Count - 1; i >= 0; --i) {
				_observers[i].UpdateData(this);
			}
		}
		#endregion

		public void StartBatchChange() {
		}

		public void EndBatchChange() {
		}

		#endregion
	}
}
