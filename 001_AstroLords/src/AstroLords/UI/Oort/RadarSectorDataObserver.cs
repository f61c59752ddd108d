/*
 * Draws one radar hexagon from its RadarSectorInfo: markers are switched on or off from the
 * sector's flags, from the entity types it holds and from its asteroid count, and the selection
 * tweens are restarted. Exploration state comes from the current player's missions rather than
 * from the sector. When the sector holds the player's own asteroid, handleOwnSector reuses child
 * objects named "arrow" as a pool, one per moving user base, cloning the first when more are
 * needed and hiding any left over. Finally the sector is handed to listeners and the optional
 * TutorialControl is renamed to the sector's index.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Player;
using AstroLords.Domain.Science;
using AstroLords.Tutorial;
using AstroLords.Player;

using UnityEngine;

namespace AstroLords.UI.Oort
{
	public class RadarSectorDataObserver : BaseRecursiveDataTypeObserverBehaviour<RadarSectorInfo>
	{
		[SerializeField]
		GameObject _objAlly;
		
		[SerializeField]
		GameObject _objChecked;

		[SerializeField]
		GameObject _objEnemy;
		
		[SerializeField]
		GameObject _objLabel;
		
		[SerializeField]
		GameObject _objLargeCluster;
		
		[SerializeField]
		GameObject _objSmallCluster;
		
		[SerializeField]
		GameObject _objOwn;
		
		[SerializeField]
		GameObject _objAi;
		
		[SerializeField]
		GameObject _objSelected;
		
		[SerializeField]
		GameObject _objExplored;
		
		[SerializeField]
		GameObject _objUnderExploration;
		
		[SerializeField]
		GameObject _objInspecting;

		protected override void DataHasChanged(string key, RadarSectorInfo data)
		{
			base.DataHasChanged(key, data);
			
			int countAsteroids_ = data.countAsteroids;
			bool inspected_ = data.inspected;
			bool inspecting_ = data.inspecting;
			// The label shows whenever the sector has at least one active item, not only
			// asteroids.
			bool hasData_ = data.countActiveItems > 0;
			bool containsOwnAsteroid_ = data.containsItem(OortEntityType.USER_ASTEROID);
			bool hasAsteroids_ = countAsteroids_ > 0;
			
			GameObjectUtils.setActive(_objChecked, inspected_);
			GameObjectUtils.setActive(_objInspecting, inspecting_);
			
			GameObjectUtils.setActive(_objOwn, containsOwnAsteroid_);
			GameObjectUtils.setActive(_objEnemy, data.containsItem(OortEntityType.ENEMY_ASTEROID));
			GameObjectUtils.setActive(_objAlly, data.containsItem(OortEntityType.ALLY_ASTEROID));
			GameObjectUtils.setActive(_objAi, data.containsItem(OortEntityType.ALIEN_ASTEROID));
			
			GameObjectUtils.setActive(_objLabel, hasData_);
			// 1–2 asteroids show the small cluster, 3 or more the large one, and 0 neither.
			GameObjectUtils.setActive(_objSmallCluster, hasAsteroids_ && countAsteroids_ <= 2);
			GameObjectUtils.setActive(_objLargeCluster, hasAsteroids_ && countAsteroids_ > 2);
			
			GameObjectUtils.setActive(_objSelected, data.isSelected);
			// Every tweener under the selection marker is reset and played forward on each data
			// change, whether or not the marker is active.
			new List<UITweener>(_objSelected.GetComponentsInChildren<UITweener>()).ForEach(t => {
					t.Reset();
					t.Play(true);
				});
			
			GameObjectUtils.setActive(_objExplored, data.explored);
			GameObjectUtils.setActive(_objUnderExploration, PlayerModel.CurrPlayer.Missions.isSectorUnderExploration(data.id));
			
			handleOwnSector(_objOwn, containsOwnAsteroid_, data);
			
			SetValueToListener(data, this.gameObject);
			var tutorialControl = GetComponent<TutorialControl>();
			if (tutorialControl != null) {
				tutorialControl.Name = data.index.ToString();
			}
		}
		
		void handleOwnSector(GameObject objOwn, bool isActive, RadarSectorInfo data)
		{
			if(false == isActive)
			{
				return;
			}
			
			// The pool is every descendant named "arrow" found by the recursive search, in the
			// order it returns them.
			Queue<GameObject> arrowGOQueue_ = new Queue<GameObject>(GameObjectUtils.recursiveChildsByName(objOwn, "arrow", true));
			
			if(0 == arrowGOQueue_.Count)
			{
				Debug.LogError("Not found Arrows for own sectors", this.gameObject);
				return;
			}
			
			// The first arrow is kept as the clone template even after it has been dequeued and
			// used.
			GameObject t0_ = arrowGOQueue_.Peek();
			foreach(SectorEntity se in data.items)
			{
				// Only user asteroids carrying base info get an arrow.
				if(null == se || OortEntityType.USER_ASTEROID != se.type || (se as SectorWithBaseEntity).baseInfo == null)
				{
					continue;
				}
				
				SectorWithBaseEntity ase_ = se as SectorWithBaseEntity;
				Transform t_;
				if(0 == arrowGOQueue_.Count)
				{
					// A clone placed under the same parent is enqueued and dequeued at once, so
					// the pool grows only as far as needed.
					t_ = AppFactory.createGameObject(t0_.transform, t0_.transform.parent);
					t_.name = "arrow";
					arrowGOQueue_.Enqueue(t_.gameObject);
				}
				t_ = arrowGOQueue_.Dequeue().transform;
				// A base that is not moving still uses up an arrow, which stays hidden.
				GameObjectUtils.setActive(t_, ase_.baseInfo.movementStorage.type != MovementType.NONE);
				
				if(false == t_.gameObject.activeSelf)
				{
					continue;
				}
				
				// The bearing is negated and shifted by 90 degrees before the arrow is offset by
				// speed, with 6 times the arrow's world scale as the extra scale argument.
				OortUtils.handleLocalPositionByBearing(t_, Vector3.zero, -ase_.baseInfo.movementStorage.bearing + 90f, ase_.baseInfo.movementStorage.speed, 6f * t_.lossyScale.x);
			}
			
			// Whatever is still queued is surplus for this data and is hidden.
			foreach(GameObject g_ in arrowGOQueue_)
			{
				GameObjectUtils.setActive(g_, false);
			}
		}
		
		public void OnClick()
		{
		}
	}
}
