/*
 * Keeps the Oort radar view model in step with server data and player actions. Each owned base's
 * stored radar command data is merged into its RadarInfo, and dynamic multiplayer content is
 * fetched, throttled, and merged over it. Sector clicks either show a sector or send an inspect
 * request. Server replies come back through callbacks that look the radar up again by base id and
 * refresh views through changeRadar, which acts only while that radar is still the current one.
 * Shared state lives on controller.model (currentRadar, selectedSector, actualBasesMap,
 * autoInspectionsMap), and registerNotifications must run before unRegisterNotifications.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Commands.OortCloud;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.OortCloud;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using AstroLords.Domain.Missions;

namespace AstroLords.UI.Oort
{
	public class RadarController : BaseInternalController<OortController>
	{
		/// <summary>
		/// Raised with the clicked sector at the start of every onRadarSectorClick call, before the
		/// show-or-inspect decision is made.
		/// </summary>
		public static event System.Action<RadarSectorInfo> OnRadarHexClick;

		public void OnBaseSelected(DiplomacyBaseInfo baseInfo)
		{
			controller.model.isShowRadarSector = false;

			// When the radar cannot be shown, setting currentRadar to null also clears
			// selectedSector and hides the radar widget. The next line then replaces that
			// selection with a one-item sector for the base, so this order must be kept.
			if (!isAccessToShowRadar(baseInfo))
			{
				currentRadar = null;
				controller.model.selectedSector = sectorByBase(baseInfo);
				controller.model.zoomedLocationInfo = baseInfo != null ? baseInfo.ShownLocationInfo : null;
				return;
			}

			// Only own bases with non-empty radar sectors reach this point, so baseInfo is not
			// null. The radar range is copied from the starbase on every selection.
			var radar = controller.model.radarByBase(baseInfo.id, null);
			radar.radarRange = baseInfo.starBase.RadarRadius;
			currentRadar = radar;
			controller.model.selectedSector = null;
		}

		/// <summary>
		/// For each own base, the radar range is refreshed and the stored radar data is applied. If
		/// an auto-inspection observer exists for the base, the data is handed to that observer.
		/// Otherwise it is applied directly. Listeners are notified once, after all bases are
		/// processed.
		/// </summary>
		public void updateBases()
		{
			foreach (var baseInfo in controller.allMyBases)
			{
				var radar = controller.model.radarByBase(baseInfo.id, baseInfo.relationship.userName);
				radar.radarRange = baseInfo.starBase.RadarRadius;

				if (controller.model.autoInspectionsMap.ContainsKey(baseInfo.id))
				{
					controller.model.autoInspectionsMap[baseInfo.id].DataChanged(string.Empty,
																				  new RadarAutoInspectionData(baseInfo.id, radar, PlayerModel.CurrPlayer.GetBaseModel(baseInfo.id).Starbase.RadarData2,
																											  this, controller.model.currentRadarProperty));
				}
				else
				{
					ApplyRadarData(radar, PlayerModel.CurrPlayer.GetBaseModel(baseInfo.id).Starbase.RadarData2, baseInfo.starBase.lastUpdatedLocalContentTime, baseInfo.id);
				}

				// The sector at coordinate (0,0) is the base's own hex. It gets an entity for the
				// base unless it already holds a USER_ASTEROID item.
				var middleSector = radar.getSectorByCoord(Vector2.zero);

				if (middleSector == null || middleSector.containsItem(OortEntityType.USER_ASTEROID))
					continue;

				middleSector.AddItem(new SectorWithBaseEntity(baseInfo));
			}

			controller.model.currentRadarProperty.dataChanged();
		}

		/// <summary>
		/// Data is applied only when it is newer than what the radar already holds. For example, a
		/// radar stamped 12.5 ignores data stamped 12.5 but takes data stamped 13. Sectors are
		/// created the first time their index appears, then merged on every pass.
		/// </summary>
		private void ApplyRadarData(RadarInfo radar, CommandData data, float lastUpdatedLocalContentTime, long baseId)
		{
			if (radar.lastUpdatedLocalContentTime >= lastUpdatedLocalContentTime)
				return;

			radar.lastUpdatedLocalContentTime = lastUpdatedLocalContentTime;

			int index;
			ArrayList list = data.GetArray("sectors");

			foreach (CommandData radarSector in list)
			{
				index = radarSector.GetInt("index");

				if (!radar.sectorsMap.ContainsKey(index))
				{
					radar.sectorsMap.Add(index, new RadarSectorInfo(radarSector));
				}

				radar.sectorsMap[index].MergeCommandData(radarSector, radar.radarRange);
				// A sector without "items" still goes through handleRadarSectorItems with null,
				// which removes its LOCAL-category items and adds nothing.
				ArrayList sectorItems = radarSector.ContainsKey("items") ? radarSector.GetArray("items") : null;
				handleRadarSectorItems(radar, radar.sectorsMap[index], OortEntityCategory.LOCAL, sectorItems);
			}
		}

		/// <summary>
		/// Works in two passes. Entries carrying items replace the GLOBAL items of their sector.
		/// Every sector not mentioned in the response has its GLOBAL items cleared. For example,
		/// with radar sectors 1, 2 and 3 and a response listing 1 with items and 2 without, sector
		/// 1 is replaced, sector 2 is left as it was, and sector 3 is cleared.
		/// </summary>
		public void ApplyDynamicRadarData(RadarInfo radar, CommandData data, long baseId)
		{ 
			ArrayList sectorsData = data.GetArray("data");

			long sectorId;
			RadarSectorInfo sector;
			HashSet<long> sectorIdsWithChannelData = new HashSet<long>();

			foreach (CommandData item in sectorsData)
			{
				sectorId = item.GetInt("sectorId");
				sector = radar.getSector(sectorId);
				// The id is recorded before the null and items checks, so a listed sector without
				// items keeps its global content in the second pass.
				sectorIdsWithChannelData.Add(sectorId);
				if (sector == null)
					continue;

				if (!item.ContainsKey("items"))
						continue;

				handleRadarSectorItems(radar, sector, OortEntityCategory.GLOBAL, item.GetArray("items"));
			}

			foreach (RadarSectorInfo sector2 in radar.sectors)
			{
				if (sectorIdsWithChannelData.Contains(sector2.id))
						continue;

				handleRadarSectorItems(radar, sector2, OortEntityCategory.GLOBAL, null);
			}
		}

		/// <summary>
		/// Each call adds another set of handlers, because C# events keep duplicates. The player is
		/// stored so that unRegisterNotifications detaches from the same Missions object even after
		/// CurrPlayer changes.
		/// </summary>
		public void registerNotifications()
		{
            global::Assets.Scripts.Utilities.SingleTimer.Instance.OnceASecond += OnceASecond;
            _observedPlayer = PlayerModel.CurrPlayer;
            _observedPlayer.Missions.OnExplorationArrived += OnExplorationArrived;
            _observedPlayer.Missions.OnCreateExploration += OnCreateExploration;
            _observedPlayer.Missions.OnEspionageArrived += OnEspionageArrived;
			OortUIStrategy.OnOortDistanceStateChanged += OnOortDistanceStateChanged;
			OortUIStrategy.OnOortDistanceStateUpdate += OnOortDistanceStateUpdate;
			NetworkCommandsProcessor.Instance.OnAutoExplorationPerformed += OnAutoExplorationPerformed;
		}

		/// <summary>
		/// Depends on _observedPlayer set by registerNotifications. Without a prior register call,
		/// the Missions access throws a NullReferenceException.
		/// </summary>
		public void unRegisterNotifications()
		{
            global::Assets.Scripts.Utilities.SingleTimer.Instance.OnceASecond -= OnceASecond;
            _observedPlayer.Missions.OnExplorationArrived -= OnExplorationArrived;
            _observedPlayer.Missions.OnCreateExploration -= OnCreateExploration;
            _observedPlayer.Missions.OnEspionageArrived -= OnEspionageArrived;
			_observedPlayer = null;
			OortUIStrategy.OnOortDistanceStateChanged -= OnOortDistanceStateChanged;
			OortUIStrategy.OnOortDistanceStateUpdate -= OnOortDistanceStateUpdate;
			NetworkCommandsProcessor.Instance.OnAutoExplorationPerformed -= OnAutoExplorationPerformed;
		}

		public void onRadarSectorClick(RadarSectorInfo sector)
		{
			if (OnRadarHexClick != null)
				OnRadarHexClick(sector);
			
			// The && binds tighter than the ||, so an active and unsuspended auto-exploration
			// service on the shown base alone is enough to show the sector instead of inspecting
			// it.
			if (sector.inspected || sector.inspecting || BaseModel.PremiumServices.IsActiveOnBase(PremiumServicesConfig.AutoExplorationServiceName, BaseView2.ShownBaseId) && !BaseModel.PremiumServices.IsSuspendedOnBase(PremiumServicesConfig.AutoExplorationServiceName, BaseView2.ShownBaseId))
			{
				showSector(sector);
				return;
			}

			// Marking the sector as inspecting before sending blocks a second request from a
			// repeated click until the response arrives.
			sector.inspecting = true;
			controller.model.selectedSector = sector;
			changeRadar(currentRadar);
			// The ids are copied into locals so the callback uses the base and sector that were
			// current when the request was sent.
			long currentBaseId = BaseView2.ShownBaseId;
			long sectorId = sector.id;
			OortController2.SendInspectSector(currentBaseId, sectorId, (objFound, responseData) => onInspectRadarSector(objFound, currentBaseId, sectorId, responseData));
		}
		
		public void onSectorItemClick(SectorEntity item)
		{
		}
		
		/// <summary>
		/// The getter reads the selected sector's own selectedItem. The setter stores nothing. It
		/// only checks a foreign base's live state: it requests that state when it is not cached,
		/// removes the item when the cached state is null, and otherwise applies the cached
		/// starbase. Values that resolve to no base, or to an own base, return at once.
		/// </summary>
		private SectorEntity selectedItem
		{
			get
			{
				return controller.model.selectedSector.selectedItem;
			}
			set
			{
				DiplomacyBaseInfo baseInfo = null;

				if (value is SectorWithBaseEntity)
				{
					baseInfo = (value as SectorWithBaseEntity).baseInfo;
				}

				if (value is AlienAsteroidInfo)
				{
					baseInfo = (value as AlienAsteroidInfo).baseInfo;
				}

				if (baseInfo == null || baseInfo.relationship.relationship == DiplomacyRelationship.OWN)
					return;

				// The cache key combines base id, player type and user name, so the same id under
				// different players maps to separate entries.
				string key = OortUtils.keyByBaseWithPlayerType(baseInfo.id, baseInfo.relationship.playerType, baseInfo.relationship.getUserName);

				if (!controller.model.actualBasesMap.ContainsKey(key))
				{
					AppService.RadarService.RadarGetActualBasesState(controller.model.currentBase.id, baseInfo.id, baseInfo.relationship.playerType, baseInfo.relationship.getUserName).
                    AddResponderWithCommand<RadarGetActualBasesStateCommand>(onGetActualBaseState);
				}
				else
				{
					if (controller.model.actualBasesMap[key] == null)
					{
						DeselectAndRemoveSelectedItem();
						return;
					}

					baseInfo.ApplyStarBase(controller.model.actualBasesMap[key]);
				}
			}
		}

		/// <summary>
		/// Caches each returned starbase under its base key. A null entry means the base no longer
		/// exists. An entry with an "error" ends the whole handler, not just that entry, and shows
		/// an alert only when the error belongs to the requested base.
		/// </summary>
		private void onGetActualBaseState(RadarGetActualBasesStateCommand command)
		{
			foreach (CommandData baseData in command.data.GetArray("data"))
			{
				var baseId = baseData.GetInt("id");
				var key = OortUtils.keyByBaseWithPlayerType(baseId, command.playerType, command.playerName);
				if (baseData.ContainsKey("error"))
				{
					if (baseId.Equals(command.targetBaseId))
						PopUpController.Instance.showAlertWithMessageKey(baseData.GetString("error"));
					return;
				}

				// The old entry is removed before Add, so repeated responses replace the cached
				// value.
				if (controller.model.actualBasesMap.ContainsKey(key))
				{
					controller.model.actualBasesMap.Remove(key);
				}
				controller.model.actualBasesMap.Add(key, baseData.GetCommandDataOrNull("starbase"));
			}

			if (controller.model.selectedSector == null)
				return;

			DiplomacyBaseInfo selectedBase = null;
			if (selectedItem is SectorWithBaseEntity)
			{
				selectedBase = (selectedItem as SectorWithBaseEntity).baseInfo;
			}

			if (selectedItem is AlienAsteroidInfo)
			{
				selectedBase = (selectedItem as AlienAsteroidInfo).baseInfo;
			}

			if (selectedBase == null)
				return;

			// Autoremoving non-existing bases
			var mapKey = string.Empty;
			if (controller.model.selectedSector != null)
			{
				// Iterates backward so RemoveItemAt does not shift items that have not been
				// visited yet. Only foreign bases of the player named in the response are checked.
				// A base with no cache entry, or a null one, is dropped from both the relationship
				// and the sector.
				for (int i = controller.model.selectedSector.items.Count - 1; i >= 0; i--)
				{
					if (!(controller.model.selectedSector.items[i] is SectorWithBaseEntity))
						continue;

					var baseInfo = (controller.model.selectedSector.items[i] as SectorWithBaseEntity).baseInfo;
					if (baseInfo.IsOwn)
						continue;

					var playerName = command.playerName;
					if (baseInfo.relationship.userName != playerName)
						continue;

					mapKey = OortUtils.keyByBaseWithPlayerType(baseInfo.id, baseInfo.relationship.playerType, baseInfo.relationship.getUserName);
					if (!controller.model.actualBasesMap.ContainsKey(mapKey) || controller.model.actualBasesMap[mapKey] == null)
					{
						baseInfo.relationship.RemoveBase(baseInfo.id);
						controller.model.selectedSector.RemoveItemAt(i);
					}
				}
			}

			// The selected base either takes its fresh starbase state and notifies listeners, or
			// is removed from the sector.
			mapKey = OortUtils.keyByBaseWithPlayerType(selectedBase.id, selectedBase.relationship.playerType, selectedBase.relationship.getUserName);

			if (controller.model.actualBasesMap.ContainsKey(mapKey) && controller.model.actualBasesMap[mapKey] != null)
			{
				selectedBase.ApplyStarBase(controller.model.actualBasesMap[mapKey]);
				controller.model.selectedSectorProperty.dataChanged();
			}
			else
				DeselectAndRemoveSelectedItem();
		}

		/// <summary>
		/// RemoveItem gets the current item through the getter. Both later assignments go through
		/// the setter, which returns at once because neither value resolves to a base.
		/// </summary>
		private void DeselectAndRemoveSelectedItem()
		{
			controller.model.selectedSector.RemoveItem(selectedItem);
			selectedItem = new SectorEntity(OortEntityType.UNKNOWN);
			controller.starMapController.setCurrentResourcesType(controller.model.selectedSector);
			selectedItem = null;
			controller.model.selectedSectorProperty.dataChanged();
		}

		public void onSectorItemClick(Transform sender)
		{
		}
		
		public void onZoomInClick(RadarSectorInfo sector)
		{
			// In a show-only-sector distance state, the zoomed sector view is hidden instead of
			// opened.
			if (OortUtils.isShowOnlySector(AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>().oortDistanceState))
			{
				controller.model.isShowRadarSector = false;
				return;
			}

			if (sector.selectedItem == null)
			{
				sector.isChanged = true;
			}

			controller.starMapController.setCurrentResourcesType(sector);

			if (controller.model.currentBase != null && controller.model.currentBase.ShownLocationInfo != null)
			{
				// The base location is cloned so it is not modified. Each hex step moves 4 units:
				// longitude decreases with x and latitude increases with y. For example, a sector
				// at x=2, y=-1 gives longitude -8 and latitude -4 relative to the base.
				BaseLocationInfo sectorCoordinateToShowInZoom = controller.model.currentBase.ShownLocationInfo.Clone();

				sectorCoordinateToShowInZoom.longitude -= sector.x * 4;
				sectorCoordinateToShowInZoom.latitude += sector.y * 4;

				controller.starMapController.positionCurrentZoomedResource(sectorCoordinateToShowInZoom);
			}

			controller.model.isShowRadarSector = true;
			controller.model.selectedSectorProperty.dataChanged();
		}

		public void closeContent()
		{
			controller.model.selectedSector = null;
		}

		/// <summary>
		/// Walks from the neighbour of index in the chosen direction and returns the first
		/// inspected sector, or null once the list bounds are passed. For example, index 5 with
		/// isPrevious checks 4, 3 and so on down to 0.
		/// </summary>
		private RadarSectorInfo getInspectedSector(int index, bool isPrevious)
		{
			List<RadarSectorInfo> sectors = currentRadar.getListSectors;
			RadarSectorInfo foundSector = null;
			int delta = isPrevious ? -1 : 1;

			int i = index + delta;
			while (i >= 0 && i < sectors.Count)
			{
				foundSector = currentRadar.getSectorByIndex(i);
				if (foundSector.inspected)
					return foundSector;

				i += delta;
			}

			return null;
		}

		/// <summary>
		/// Marks the sector as changed and selects it. The early-return check covers every case in
		/// which onRadarSectorClick calls this method, so the two methods do not call each other in
		/// a loop.
		/// </summary>
		private void showSector(RadarSectorInfo sector)
		{
			if (sector == null)
				return;
			
			sector.isChanged = true;
			controller.model.selectedSector = sector;

			if (sector.inspected || sector.inspecting || BaseModel.PremiumServices.IsActiveOnBase(PremiumServicesConfig.AutoExplorationServiceName, BaseView2.ShownBaseId))
				return;
	
			onRadarSectorClick(sector);
		}

		private PlayerModel _observedPlayer;
        /// <summary>
        /// Updates the destination sector according to the mission result. An UNKNOWN result, a
        /// missing sector or no remaining pilots leaves the sector unchanged. NOTHING clears
        /// undefined objects. An alien asteroid credits resources and forces a dynamic refresh. Any
        /// other type credits resources and replaces the sector's matching items with a new entity
        /// of that type.
        /// </summary>
        void OnExplorationArrived(ExplorationMissionInfo mission)
		{
			RadarInfo sourceRadar = controller.model.radarByBase(mission.source.id, null);
			RadarSectorInfo destinationSector = sourceRadar.getSector(mission.destination.id);
			
			if (mission.result.type == OortEntityType.UNKNOWN || destinationSector == null || mission.result.remainingPilots <= 0)
			{
			}
			else if (mission.result.type == OortEntityType.NOTHING)
			{
				destinationSector.RemoveItems(OortEntityType.UNDEFINED_OBJECT);
			}
			else if (mission.result.type == OortEntityType.ALIEN_ASTEROID)
			{
				AppUtils.addResourcesForBase(mission.source.id, mission.result.resources);
				destinationSector.explored = true;
				destinationSector.RemoveItems(OortEntityType.UNDEFINED_OBJECT);
				destinationSector.RemoveItems(mission.result.type);
				tryToGetDynamicContent(isForceUpdate: true);//Refresh privately data, because we not know was alien destroyed or not until community server react with responce
			}
			else
			{
				AppUtils.addResourcesForBase(mission.source.id, mission.result.resources);
				destinationSector.explored = true;
				destinationSector.RemoveItems(OortEntityType.UNDEFINED_OBJECT);
				destinationSector.RemoveItems(mission.result.type);

                SectorEntity item = getSectorItemByMission(mission);
                destinationSector.AddItem(item);

				destinationSector.UpdateAllCustomItems();
            }

			// When the destination sector is the one on display, its resource view is refreshed as
			// well.
			if (destinationSector != null && controller.model.selectedSector == destinationSector)
			{
				if (destinationSector.selectedItem != null)
				{
					controller.starMapController.setCurrentResourcesType(destinationSector);
				}
			}
			// The view is refreshed only if the mission's source base radar is the one currently
			// shown.
			changeRadar(sourceRadar);
		}

		private void OnEspionageArrived(EspionageMissionInfo mission)
		{
			tryToGetDynamicContent(true);
		}

	
		/// <summary>
		/// Marks the target sector as changed so the radar redraws it. This notifies listeners even
		/// when the source radar is not the one currently shown.
		/// </summary>
		void OnCreateExploration(ExplorationMissionInfo mission)
		{
			var sourceRadar = controller.model.radarByBase(mission.source.id, null);
			if (sourceRadar == null)
				return;
			var destinationSector = sourceRadar.getSector(mission.destination.id);
			if (destinationSector == null)
				return;

			destinationSector.isChanged = true;
			controller.model.currentRadarProperty.dataChanged();
		}

		private SectorEntity getSectorItemByMission(ExplorationMissionInfo mission)
		{
			return new CustomSectorEntity(mission.result.type);
		}


		void OnOortDistanceStateChanged(OortDistanceState previousState, OortDistanceState state)
		{
			if (currentRadar == null || controller.model.selectedSector == null)
				return;

			// The states are bit flags. Leaving radar view for Oort view clears the selection and
			// moves the radar widget back to local (0,0).
			if ((previousState & OortDistanceState.ShowRadar) != 0 && (state & OortDistanceState.ShowOort) != 0)
			{
				controller.model.selectedSector = null;
				GameObjectUtils.setLocalXPosition(OortGUIView.Instance.radar, 0f);
				GameObjectUtils.setLocalYPosition(OortGUIView.Instance.radar, 0f);
			}
		}

		/// <summary>
		/// Layout values are cached, and recomputed only when the bottom panel's lossy X scale
		/// changes. The starting value of -1 makes the first visible pass fill the cache.
		/// </summary>
		Bounds _topBounds;
		Bounds _bottomBounds;
		float _pixelScale;
		float _bottomPanelHeight;
		float _bottomPanelScale = -1;
		void OnOortDistanceStateUpdate(OortDistanceState state, float distance)
		{
            if (currentRadar == null || !AppFacade.IsExistService<OortService>())
				return;

            var systemBound = OortService.instance.oortRadiusByBase(controller.model.currentBase);

			// With s = distance + systemBound, f = 1 - clamp01((s - 20) / 10). For example, s=25
			// gives 0.5, s≥30 gives 0 and s≤20 gives 1. After the flag checks, doubling gives a
			// range of 0 to 2.
			float f = (distance + systemBound - 20) / 10;
			f = 1 - Mathf.Clamp01(f);

			f = f > 0 && (state & OortDistanceState.IsCameraNearLocation) != 0 ? f : 0;
			f = f > 0 && (state & OortDistanceState.ShowRadar) != 0 ? f : 0;
			f = f > 0 && (distance + systemBound) >= 20 ? f : 0;
			f *= 2;

			//radar fits bottom panel size
			if (f > 0)
			{
                if (_bottomPanelScale != OortGUIView.Instance.bottomPanel.lossyScale.x)
                {
                    _bottomPanelScale = OortGUIView.Instance.bottomPanel.lossyScale.x;
                    _topBounds = NGUIUtils.CalculateRelativeWidgetBounds(OortGUIView.Instance.bottomPanel.root, OortGUIView.Instance.topPanel);
                    _bottomBounds = NGUIUtils.CalculateRelativeWidgetBounds(OortGUIView.Instance.bottomPanel.root, OortGUIView.Instance.bottomPanel);
                    _pixelScale = OortGUIView.Instance.bottomPanel.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height);
                    _bottomPanelHeight = Mathf.Max(_bottomBounds.size.y, _topBounds.size.y);
                }
                float activeHeight = OortGUIView.Instance.bottomPanel.root.GetComponent<UIRoot>().activeHeight;
                // heightLeft is the scale at which the radar's hex column fills half the root
                // height minus the panel height. It is capped at 1 and only ever raises f, never
                // lowers it.
                float heightLeft = (activeHeight * 0.5f - _bottomPanelHeight) / (controller.model.currentRadar.radarRange * OortConstants.kHexHeight + OortConstants.kHexHeight * 0.5f);
                heightLeft *= _pixelScale;
                heightLeft = Mathf.Min(1, heightLeft);
                f = Mathf.Max(f, heightLeft);
            }

			GameObjectUtils.setScale(OortGUIView.Instance.radar, f);
		}

		/// <summary>
		/// A sectorId of -1 means no start selection is pending. A sector missing from the current
		/// radar marks the type UNKNOWN and shows an alert. Otherwise the selection is applied and
		/// the id is reset to -1, so this runs only once per request.
		/// </summary>
		public void tryToSelectStartSector()
		{
			if (controller.model.startSelectedBaseInfo.sectorId == -1)
				return;

			RadarSectorInfo sector = currentRadar.getSectorById(controller.model.startSelectedBaseInfo.sectorId);
			if (sector == null)
			{
				controller.model.startSelectedBaseInfo.sectorType = OortEntityType.UNKNOWN;
				PopUpController.Instance.showAlertWithMessageKey("OBJECT_IS_OUT_OF_RADAR");
				return;
			}
			sector.isChanged = true;

			selectedItem = sector.selectedItem;
			controller.model.isShowRadarSector = true;
			controller.model.startSelectedBaseInfo.sectorType = sector.selectedItem.type;
			controller.model.startSelectedBaseInfo.sectorId = -1;
			controller.starMapController.setCurrentResourcesType(sector);
		}

		public void tryToGetDynamicContent(bool isForceUpdate = false, System.Action OnRadarDataReceived = null)
		{
			if (controller.model.currentBase == null || controller.model.currentRadar == null)
				return;
			
			// Without force, requests are throttled. For example, with a 30-second interval and a
			// last update at 100, a call at 120 returns here.
			if (!isForceUpdate && Time.time - controller.model.currentRadar.lastUpdatedDynamicContentTime < controller.model.configOortUpdateTimeInSeconds)
			{
				return;
			}

			// The timestamp is set before sending, so calls made while the request is in flight
			// are throttled too.
			controller.model.currentRadar.lastUpdatedDynamicContentTime = Time.time;
			long currentBaseId = controller.model.currentBase.id;

			OortController2.SendUpdateRadarMultiplayerContent(currentBaseId, (responseData) => onGetRadarDynamicData(currentBaseId, responseData));
			

			// Clearing the cache makes the next foreign base selection fetch that base's state
			// again.
			controller.model.actualBasesMap.Clear();
		}

		/// <summary>
		/// Removes existing items of the given category from the sector, then adds the parsed new
		/// items. The current base's own entity at (0,0) is kept. A new UNKNOWN item replaces any
		/// existing UNKNOWN items. The star map's bases are refreshed only when an alien asteroid
		/// was seen.
		/// </summary>
		public void handleRadarSectorItems(RadarInfo radar, RadarSectorInfo sector, OortEntityCategory category, ArrayList items = null)
		{
			bool updateMap = false;

			sector.ClearFromNebula();

			for (int i = sector.items.Count - 1; i >= 0; i--)
			{
				if (controller.model.currentBase != null && sector.x == 0 && sector.y == 0 && sector.items[i].type == OortEntityType.USER_ASTEROID && sector.items[i].id.Equals(controller.model.currentBase.id.ToString()))
					continue;

				// Every alien asteroid found is removed from the controller's alien bases, even
				// when its category keeps it in the list.
				updateMap = updateMap || sector.items[i].type == OortEntityType.ALIEN_ASTEROID;
				if (sector.items[i].type == OortEntityType.ALIEN_ASTEROID)
				{
					controller.removeAlienBase(sector.items[i] as AlienAsteroidInfo);
				}

				if (!OortUtils.isTypeInCategory(sector.items[i].type, category))
					continue;

				sector.RemoveItemAt(i);
			}
			
			// With null items the method returns here, so the star map refresh below is not
			// reached even if alien bases were removed above.
			if (items == null)
				return;

			SectorEntity item;
			foreach (CommandData data in items)
			{
				item = parseSectorItemData(data);
				if (item == null)
				{
					continue;
				}

				updateMap = updateMap || item.type == OortEntityType.ALIEN_ASTEROID;
				if (item.type == OortEntityType.UNKNOWN)
				{
					sector.RemoveItems(OortEntityType.UNKNOWN);
				}

				sector.AddItem(item);
			}
			
			if (!updateMap)
				return;

			controller.starMapController.updateBases();
		}

		public void removeAutoInspectionObserverForBase(long baseId)
		{
			if (!controller.model.autoInspectionsMap.ContainsKey(baseId))
			{
				return;
			}

			// Unity's Object.Destroy removes the observer component at the end of the frame. The
			// map entry is dropped at once.
			Object.Destroy(controller.model.autoInspectionsMap[baseId]);
			controller.model.autoInspectionsMap.Remove(baseId);
		}

		void OnceASecond()
		{
		}

		private void OnAutoExplorationPerformed(CommandData data)
		{
			// Attaches at most one auto-inspection observer to the radar object for each current
			// base, then forces a dynamic refresh.
			if (controller.model.currentBase != null && !controller.model.autoInspectionsMap.ContainsKey(controller.model.currentBase.id) &&
			    OortGUIView.Instance != null && OortGUIView.Instance.radar != null)
			{
				RadarAutoInspectionObserver c = OortGUIView.Instance.radar.AddComponent<RadarAutoInspectionObserver>();
				controller.model.autoInspectionsMap.Add(controller.model.currentBase.id, c);
			}
			reloadLocalAndDynamicRadar();
		}

		private void reloadLocalAndDynamicRadar()
		{
			tryToGetDynamicContent(true);
		}
		
		private void onGetRadarDynamicData(long baseId, CommandData responseData)
		{
			// The radar is looked up by the base id captured when the request was sent. The view
			// refreshes only if that radar is still current, and any pending start selection is
			// applied afterward.
			RadarInfo radar = controller.model.radarByBase(baseId, null);
			if (radar == null)
				return;

			ApplyDynamicRadarData(radar, responseData, baseId);
			changeRadar(radar);
			tryToSelectStartSector();
		}
		
		private void onInspectRadarSector(bool unknownObjectFound, long baseId, long hexId, CommandData resposeData)
		{
			RadarInfo radar = controller.model.radarByBase(baseId, null);
			// The sector is marked as inspected whether or not the response carries an item. Only
			// an item found under "data" is added.
			RadarSectorInfo sector = radar.getSector(hexId);
			sector.inspecting = false;
			sector.inspected = true;

			if (resposeData.ContainsKey("data"))
			{
				SectorEntity item = parseSectorItemData(resposeData.GetCommandData("data"));
				sector.AddItem(item);
                
				controller.model.selectedSectorProperty.dataChanged();
			}
			
			changeRadar(radar);
		}

		private void changeRadar(RadarInfo radar)
		{
			// Updates for a radar other than the one currently shown leave the views untouched.
			if (radar != currentRadar)
				return;

			controller.model.selectedSectorProperty.dataChanged();
			controller.model.currentRadarProperty.dataChanged();
		}

		private RadarInfo currentRadar
		{
			get
			{
				return controller.model.currentRadar;
			}
			set
			{
				// A null radar also clears the selection and hides the widget. A non-null radar
				// shows the widget. Both steps are skipped when no OortGUIView instance exists.
				controller.model.currentRadar = value;
				if (value == null)
				{
					controller.model.selectedSector = null;
					if (OortGUIView.Instance != null)
						GameObjectUtils.setActive(OortGUIView.Instance.radar, false);
					return;
				}
				
				if (OortGUIView.Instance != null)
					GameObjectUtils.setActive(OortGUIView.Instance.radar, true);
			}
		}

		//VALIDAtION
		private bool isAccessToShowRadar(DiplomacyBaseInfo baseInfo)
		{
			// Requires a present, enabled starbase and a false isOwnNube. The base must also be
			// the player's own and have a non-empty "sectors" array in its stored radar data.
			if (baseInfo == null || baseInfo.starBase == null || !baseInfo.starBase.enabled || ScienceService.instance.isOwnNube)
				return false;

			if (baseInfo.relationship.relationship != DiplomacyRelationship.OWN)
				return false;

			CommandData radarData = PlayerModel.CurrPlayer.GetBaseModel(baseInfo.id).Starbase.RadarData2;
			return radarData.ContainsKey("sectors") && radarData.GetArray("sectors").Count > 0;
		}
		
		private void showSectorItem(int index, RadarSectorInfo sector)
		{
			if (index < 0 || index >= sector.items.Count)
				return;

			sector.isChanged = true;
			if (sector == controller.model.selectedSector)
			{
				selectedItem = sector.selectedItem;
			}

			controller.starMapController.setCurrentResourcesType(sector);
			controller.model.selectedSectorProperty.dataChanged();
		}
		
		private RadarSectorInfo sectorByBase(DiplomacyBaseInfo baseInfo)
		{
			if (baseInfo == null)
				return null;

			// A detached sector at (-1,-1) holding one entity for the base. It is used when no
			// radar can be shown for that base.
			RadarSectorInfo sector = new RadarSectorInfo(-1, -1);
			SectorEntity item = getRadarSectorByBase(baseInfo);
			sector.AddItem(item);
			return sector;
		}
		
		private SectorEntity getRadarSectorByBase(DiplomacyBaseInfo baseInfo)
		{
			// Trade stations reuse the shared Oort object stored under the user name. AI bases
			// become alien asteroids, and all others become base entities.
			if (baseInfo.relationship.relationship == DiplomacyRelationship.TRADE_STATION)
			{
				return OortService.instance.oortObjects[baseInfo.relationship.userName];
			}

			if (baseInfo.relationship.relationship == DiplomacyRelationship.AI)
			{
				return new AlienAsteroidInfo(baseInfo);
			}

			return new SectorWithBaseEntity(baseInfo);
		}
		
		private SectorEntity parseSectorItemData(CommandData data)
		{
			// USER_ASTEROID entries switch to their nested "base" data. The user name is
			// upper-cased, or the current player's name is used when it is missing, and the base
			// is added to the relationship when it is not known yet. Other types without a
			// matching shared Oort object id become a new CustomSectorEntity.
			OortEntityType type = EnumUtils.parse<OortEntityType>(data.GetInt("type"));
			if (type == OortEntityType.USER_ASTEROID)
			{
				string userName = data.ContainsKey("username") ? data.GetString("username").ToUpper() : PlayerModel.CurrPlayer.Name;
				data = data.GetCommandData("base");
				DiplomacyRelationInfo relationship = controller.getRelationshipByUser(userName);
				int baseId = data.GetInt("id");
				if (!relationship.isExistBase(baseId))
				{
					ArrayList basesData = new ArrayList();
					basesData.Add(data);
					relationship.ApplyBases(basesData, true);
				}
				return new SectorWithBaseEntity(relationship.baseById(baseId));
			}

			if (type == OortEntityType.EMPTY_ASTEROID)
			{
				return new EmptyAsteroidInfo(data);
			}

			if (type == OortEntityType.ALIEN_ASTEROID)
				return new AlienAsteroidInfo(controller.getAlienBase(data));

			string id = data.ContainsKey("id") ? data.GetString("id") : string.Empty; 
			if (!OortService.instance.oortObjects.ContainsKey(id))
			{
				return new CustomSectorEntity(data);
			}

			return OortService.instance.oortObjects[id];
		}
	}
}
