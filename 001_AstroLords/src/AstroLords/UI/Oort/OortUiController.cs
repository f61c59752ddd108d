/*
 * Turns the Oort cloud screen's clicks and list selections into model changes, popups, diplomacy
 * views and scene loads. Init publishes the instance through the static Instance, and both Dealloc
 * paths clear it before the base teardown. The handlers read their state from the controller's
 * model, OortUIStrategy, OortHighlightManager and BaseView2. Most of them end by opening a
 * mission, transportation or exploration popup, or by calling DiplomacyController. The
 * transportation and attack paths check their preconditions first and show a localized alert
 * instead of the popup when a check fails.
 */
using System;
using System.Collections.Generic;


using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;

using AstroLords.Player;
using AstroLords.Buildings.View;
using AstroLords.UI.Base;
using AstroLords.UI.Base.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Exceptions;
using AstroLords.UI.Missions;
using AstroLords.Services;
using AstroLords.Domain.Base;
using AstroLords.Domain.Maintenance;
using Assets.Scripts.AstroLords;
using Assets.Scripts.Base.Logic;
using AstroLords.Domain;
using AstroLords.Base;
using AstroLords.UI.Missions.Ships.Domain;
using AstroLords.Domain.Station;
using Assets.Scripts.AstroLords.Config;
using UI.OortCloud;


using UnityEngine;
namespace AstroLords.UI.Oort
{
    public class OortUiController : BaseInternalController<OortController>
    {
        /// <summary>
        /// The single relationship-row highlight currently shown; selecting another row hides this
        /// one first.
        /// </summary>
        private GameObject _activeHighLight;
        
        public static OortUiController Instance { get; private set; }
        
        public override void Init()
        {
            Instance = this;
            base.Init();
        }
        
        public override void Dealloc()
        {
            Instance = null;
            if(AppFacade.IsExistService<PopUpController>())
            {
            }
            base.Dealloc();
        }
        
        public void DeallocFromSynch()
        {
            Instance = null;
            base.Dealloc();
        }

        #region UI EVENTS
        
        /// <summary>
        /// An All filter is first expanded into explicit flags: Own plus every enum value except
        /// All and Grid. This lets one flag be removed from it. Example: the filter is All and an
        /// observer for flag X is unchecked; the result is every individual flag except Grid and X.
        /// The new value is written to the model before the grid update, the save and the base
        /// refresh run.
        /// </summary>
        public void OnFilterChange(OortFilterObserver observer)
        {
            FilterOortBasesFlags currentFilter = controller.model.filterFlag;
            if (currentFilter == FilterOortBasesFlags.All)
            {
                currentFilter = FilterOortBasesFlags.Own;
                foreach (FilterOortBasesFlags flag in System.Enum.GetValues(typeof(FilterOortBasesFlags)))
                {
                    if(flag == FilterOortBasesFlags.All || flag == FilterOortBasesFlags.Grid)
                        continue;
                    currentFilter |= flag;
                }
            }
            // Every flag the observer listens to is set when it is checked, and cleared when it is
            // unchecked.
            foreach (FilterOortBasesFlags changedFlag in observer.listenFlags)
            {
                if (observer.isChecked)
                    currentFilter |= changedFlag;
                else
                    currentFilter &= ~changedFlag;
            }
            
            controller.model.filterFlag = currentFilter;
            OortView2.UpdateGridEnabled();
            controller.saveFilterFlag();
            controller.updateBases();
        }
        
        /// <summary>
        /// The marker is placed on the sphere at the highlighted longitude and latitude at the
        /// highlight radius. The null checks guard only the marker, so the highlight reassignment
        /// and the rotation still run without a view.
        /// </summary>
        public void onShowClick()
        {
            IReadonlyOortLocationModel hightlightedPos = OortHighlightManager.Instance.HighlightedPos;
            OortDistanceState zoomState = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>().oortDistanceState;
            float radius = OortHighlightManager.Instance.Radius;
            
            if (controller != null && controller.view != null && controller.view.showedTarget != null)
            {
                controller.view.showedTarget.transform.position = GeometryUtils.getSphereLocation(hightlightedPos.Longitude, hightlightedPos.Latitude, radius);
            }
            
            OortHighlightManager.Instance.HighlightedPos = hightlightedPos;
            OortView2.Instance.RotateToLocation(hightlightedPos);
        }
        
        /// <summary>
        /// The button's name must be a key in kRelationshipFilterButtons, or the lookup throws. The
        /// observer receives null before it receives the filtered relationships.
        /// </summary>
        public void onRelationshipListClick(GameObject btnRelationship)
        {
            BaseObserverBehaviour observer = btnRelationship.GetComponent<UIButtonTween>().tweenTarget.GetComponent<BaseObserverBehaviour>();
            FilterOortBasesFlags filter = OortConstants.kRelationshipFilterButtons[btnRelationship.name];
            
            observer.DataChanged(observer.Key, null);
            observer.DataChanged(observer.Key, controller.GetUserRelationshipsByFilter(filter));
        }
        
        public void onRelationshipItemClick(DiplomacyRelationInfo relationship)
        {
            OortUIStrategy strategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();
            strategy.relationship = relationship;
        }
        
        /// <summary>
        /// Keeps at most one highlight active by hiding the previous one before showing the new
        /// one.
        /// </summary>
        public void onRelationshipItemClick(GameObject highLight)
        {
            if(_activeHighLight != null)
            _activeHighLight.SetActive(false);
            
            _activeHighLight = highLight;
            _activeHighLight.SetActive(true);
        }
    
        public void onCreatePirateRaidClick()
        {
            SendMissionWithCyborgsPopup.ShowSendPirateRaid(BaseView2.ShownBaseId);
        }
        
        public void onTradeButtonClick()
        {
            BuildingPopup.OpenMarket();
        }

        public void onTransportationClick()
        {
            OpenTransportationPopupIfPossible();
        }

        public static void OpenTransportationCyborgsPopupIfPossible()
        {
            OpenTransportationPopupIfPossible(true);
        }

        public static void OpenTransportationPopupIfPossible()
        {
            OpenTransportationPopupIfPossible(false);
        }
        
        /// <summary>
        /// Three gates run in order: the player must have more than one base, no enable-starbase
        /// prompt may be shown, and at least two bases must be enabled and not switching. Example:
        /// with three bases, one disabled and one switching, enabledBases holds 1, so the
        /// ONLY_ONE_STARBASE_ENABLED alert is shown. Only the enabled bases go to the popup; the
        /// flag then opens it on its cyborgs view.
        /// </summary>
        private static void OpenTransportationPopupIfPossible(bool openCyborgsOrResources)
        {
            if (BaseModel.BasesCount <= 1)
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_BASES");
                return;
            }

            if (BaseView2.ShowEnableStarbaseIfDisabled())
            {
                return;
            }

            List<IReadonlyBaseModel> switchingBases = new List<IReadonlyBaseModel>(PlayerModel.CurrPlayer.BasesCount);
            List<IReadonlyBaseModel> enabledBases = new List<IReadonlyBaseModel>(PlayerModel.CurrPlayer.BasesCount);
            foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases)
            {
                if (baseModel.Starbase.Switch.Enabled && !baseModel.Starbase.Switch.Switching)
                {
                    enabledBases.Add(baseModel);
                }

                if (baseModel.Starbase.Switch.Switching)
                {
                    switchingBases.Add(baseModel);
                }
            }
            if (enabledBases.Count < 2)
            {
                PopUpController.Instance.showAlertWithMessageKey("ONLY_ONE_STARBASE_ENABLED");
                return;
            }
            TransportationPopUpObserver popUp = PopUpController.Instance.showPopUpWithData("OortCloud/TransportationPopup",
                                                    new TransportationPopUpData(enabledBases)).GetComponent<TransportationPopUpObserver>();
            if (openCyborgsOrResources)
            {
                popUp.SwitchToCyborgs();
            }
        }

        /// <summary>
        /// The popup closes on both outcomes. On success, a disabled starbase of the shown base is
        /// switched on for the shown player.
        /// </summary>
        public static void OnConfirmationAccepted(bool success)
        {
            PopUpController.Instance.closePopup();
            if (!success)
            {
                return;
            }

            if (!BaseView2.ShownBase.Starbase.Switch.Enabled)
            {
                StarbaseController.SendStarbaseSwitchState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, true, null);
            }
        }

        public void OnConfirmationDeclined()
        {
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// Only sectors holding a SectorWithBaseEntity lead anywhere; the base is selected before
        /// the "base" scene loads.
        /// </summary>
        public void onGotoBaseClick(RadarSectorInfo sector)
        {
            if ((sector.selectedItem as SectorWithBaseEntity) == null) return;
            
        	BaseModel.SelectBase((sector.selectedItem as SectorWithBaseEntity).baseInfo.id);
            Scene.LoadScene("base", false);
        }
        
        public void onCreateExploration(RadarSectorInfo sector)
        {
            PopUpController.Instance.showPopUpWithData("Missions/Explorers/send_explorers_popup",  new SendExplorersPopUpData(sector, BaseView2.ShownBaseId));
        }
        
        /// <summary>
        /// For a UNION relationship, a help mission targets the ally's bases, with the clicked base
        /// passed along. Otherwise lords are transported between the player's own bases, which
        /// requires more than one of them.
        /// </summary>
        public void onTransportLordsClick(SectorWithBaseEntity item)
        {
            if (item.baseInfo.relationship.relationship == DiplomacyRelationship.UNION)
            {
                MissionAttackPopUpInfo info = new MissionAttackPopUpInfo(item.baseInfo.relationship.userName, GoalInfo.HelpGoal, item.baseInfo.relationship.bases,
                                                                         PlayerType.USER, null, item.baseInfo);
                SendMissionWithCaptainsPopup.Show(info);
            }
            else
            {
                if (BasesService.instance.AllUserBases.Count <= 1)
                {
                    PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
                    return;
                }
                    
                List<BaseInfo> allBases = new List<BaseInfo>(BasesService.instance.AllUserBases); 
                MissionAttackPopUpInfo info = new MissionAttackPopUpInfo(item.baseInfo.relationship.userName, GoalInfo.TransportLordsGoal, allBases,
                PlayerType.USER, null, null);
                    
                SendMissionWithCaptainsPopup.Show(info);
            }
        }
       
        
        /// <summary>
        /// The item is not used; details come from the view's currently selected object.
        /// </summary>
        public void onShowLocalInfoClick(SectorEntity item)
        {
            OortEntityUIView.ShowDetails(OortView2.Instance.SelectedObject.Model);
        }
        
        public void onEspionageEnemyClick(SectorWithBaseEntity item)
        {
            DiplomacyController.showEspionageByUserName(item.baseInfo.relationship.getUserName, item.baseInfo.relationship.playerType, true, item.baseInfo as WarBaseInfo);
        }
        
        public void onEspionageAlienClick(AlienAsteroidInfo item)
        {
            DiplomacyController.showEspionageByAlien(item);
        }
        
        public void onInspectBaseAllyClick(SectorWithBaseEntity item)
        {
            DiplomacyController.WatchPlayerBase(item.baseInfo.relationship.userName, item.baseInfo.id);
        }
        
        public void onInspectBaseEnemyClick(SectorWithBaseEntity item)
        {
            DiplomacyController.WatchPlayerBase(item.baseInfo.relationship.userName, item.baseInfo.id);
        }
        
        /// <summary>
        /// Kuiper belt bases cannot be attacked and get a science-required alert instead. A NEUTRAL
        /// owner replaces the default attack with a robbery on that user's diplomacy bases,
        /// launched from the current base.
        /// </summary>
        public void onAttackEnemyClick(SectorWithBaseEntity item)
        {
            if (item.baseInfo.IsInKuiperBelt)
            {
                PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
                return;
            }
            
            MissionAttackPopUpInfo info = new MissionAttackPopUpInfo(item.baseInfo.relationship.getUserName,
                                                                     PlayerType.USER, item.baseInfo, BasesService.instance.CurrentBase);
            
            
            if (item.baseInfo.relationship.relationship == DiplomacyRelationship.NEUTRAL)
            {
                List<BaseInfo> diplomacyNeutralBases = ListUtils.convertListTo<BaseInfo>(item.baseInfo.relationship.diplomacyBases);
                info = new MissionAttackPopUpInfo(item.baseInfo.relationship.getUserName, GoalInfo.RobberyGoal, diplomacyNeutralBases, PlayerType.USER, BasesService.instance.CurrentBase, item.baseInfo);
            }
            
            SendMissionWithCaptainsPopup.Show(info);
        }
        
        /// <summary>
        /// Alien asteroids always get a robbery mission against the owner's diplomacy bases, typed
        /// as ALIEN and sent from the current base.
        /// </summary>
        public void onAttackAlienClick(AlienAsteroidInfo item)
        {
        	List<BaseInfo> diplomacyNeutralBases = ListUtils.convertListTo<BaseInfo>(item.baseInfo.relationship.diplomacyBases);
            MissionAttackPopUpInfo info = new MissionAttackPopUpInfo(item.baseInfo.relationship.getUserName, GoalInfo.RobberyGoal, diplomacyNeutralBases, PlayerType.ALIEN, BasesService.instance.CurrentBase, null);
            SendMissionWithCaptainsPopup.Show(info);
        }
        
        /// <summary>
        /// The empty asteroid is wrapped as the single target of a capture mission, and its name is
        /// localized for the title.
        /// </summary>
        public void onAttackEmptyAsteroid(EmptyAsteroidInfo item)
        {
            EmptyBaseInfo emptyInfo = new EmptyBaseInfo(item.name, item.id, 0, item.location);            
            List<BaseInfo> baseInfos = new List<BaseInfo>();
            baseInfos.Add(emptyInfo);

            MissionAttackPopUpInfo info = new MissionAttackPopUpInfo(AstroLordsLocalization.getValue(item.name), GoalInfo.CaptureEmptyAsteroid, baseInfos, PlayerType.USER, BasesService.instance.CurrentBase);
            SendMissionWithCaptainsPopup.Show(info);
        }
        
        /// <summary>
        /// Alien asteroids are routed to onGotoAiBase. Other items try a radar zoom first and fall
        /// back to watching the empty base.
        /// </summary>
        public void onGotoEmptyBase(SectorEntity item)
        {
            if (item as AlienAsteroidInfo != null)
            {
                onGotoAiBase(item);
                return;
            }
            
            if (!tryToZoomInAiOrEmptyBase())
            {
                DiplomacyController.WatchEmptyBase();
            }
        }

        /// <summary>
        /// Returns true whenever the radar is shown, even when the camera is not near and no zoom
        /// happens. Callers therefore fall back to a base view only when the radar is hidden.
        /// </summary>
        private bool tryToZoomInAiOrEmptyBase()
        {
            OortDistanceState zoomState = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>().oortDistanceState;
            //if radar zoomed
            if ((zoomState & OortDistanceState.ShowRadar) != 0)
            {
                if ((zoomState & OortDistanceState.IsCameraNearLocation) != 0)
                {
                    controller.radarController.onZoomInClick(controller.model.selectedSector);
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The item must be an AlienAsteroidInfo, because both "as" casts are dereferenced
        /// directly.
        /// </summary>
        public void onGotoAiBase(SectorEntity item)
        {
            if (!tryToZoomInAiOrEmptyBase())
            {
                string userName = (item as AlienAsteroidInfo).baseInfo.relationship.getUserName;
                long baseId = (item as AlienAsteroidInfo).baseInfo.id;
                DiplomacyController.WatchPlayerBase(userName, baseId);
            }
        }
        
        /// <summary>
        /// The destination is first built with the source base id, then given the selected sector's
        /// id and index. The item supplies only the result type. The result is a one-element array.
        /// </summary>
        public object[] getMissionBySelectedSector(SectorEntity item)
        {
            ExplorationMissionInfo info = new ExplorationMissionInfo(null);
            info.source = controller.model.currentBase;
            
            info.destination = new ExplorationDestinationInfo(null, info.source.id);
            info.destination.id = controller.model.selectedSector.id;
            info.destination.index = controller.model.selectedSector.index;
            
            info.result = new Domain.Missions.Result.ExplorationMissionResult (item.type);
            return new object[] {info};
        }
        #endregion
    }
}
