/*
 * Fills in one entry in a list of sector entities and handles its buttons. DataHasChanged switches
 * the base info panel, starbase info, selection, avatar, alien avatar and cannon count to match
 * the entity type and state. It passes the entity to every listener, shows the one interaction
 * button whose name matches the hex pop-up chosen for the entity, and defers a table reposition to
 * the next frame. The public click handlers work on the current entity. Depending on its type and
 * relationship they open the captains or explorers mission pop-ups, espionage, base viewing, an
 * alert, or load the base scene.
 */
using System;
using System.Collections.Generic;

using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Player;
using AstroLords.OortCloud;
using AstroLords.OortCloud.Filters;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Tutorial;

using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;

using UnityEngine;

namespace AstroLords.UI.Oort
{
	public class RadarSectorItemObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<SectorEntity>
	{
		[SerializeField]
		GameObject _spriteIcon;
		
		[SerializeField] GameObject _selection;
		
		[SerializeField] string _functionName;
		
		[SerializeField]
		List<GameObject> _listeners;
		
		[SerializeField]
		BaseObserverBehaviour _baseInfoGO;
		
		[SerializeField]
		GameObject[] _interactionButtons;
		
		[SerializeField]
		GameObject _tweenerBack;
		
		[SerializeField]
		GameObject _starbaseInfoParent;
		
		[SerializeField]
		UILabel _cannonsCount;
		
		[SerializeField]
		AvatarView _avatar;
		
		[SerializeField]
		GameObject _alienAvatarParent;
		
		/// <summary>
		/// Background height is 160 for bases and alien asteroids, and 70 for everything else.
		/// </summary>
		float _tweenerHeightWithBaseInfo = 160f;
		float _commonTweenerHeight = 70f;

		protected override void DataHasChanged(string key, SectorEntity data)
		{
			base.DataHasChanged(key, data);
			
			_starbaseInfoParent.SetActive( data.ShouldShowStarbaseInfo );
			
			if(data is AlienAsteroidInfo || data is SectorWithBaseEntity)
			{
				_baseInfoGO.gameObject.SetActive(true);
				GameObjectUtils.setYScale(_tweenerBack, _tweenerHeightWithBaseInfo);
			}
			else
			{
				if(_baseInfoGO.gameObject.activeSelf)
				{
					_baseInfoGO.gameObject.SetActive(false);
				}
				GameObjectUtils.setYScale(_tweenerBack, _commonTweenerHeight);
			}
			
			if(null != _selection)
			{
				_selection.SetActive( data.isSelected );
			}
			
			
			foreach(GameObject lGO_ in _listeners)
			{
				SetValueToListener(data, lGO_);
			}
			
			InitInteractionButtons();
			var tutorialControl = GetComponent<TutorialControl>();
			if (tutorialControl != null) {
				tutorialControl.Name = data.type.ToString();
			}
			int cannonsCount_ = 0;
			if (data != null && data.DiplomacyBase != null) {
				cannonsCount_ = data.DiplomacyBase.CannonsCount;
			}
			_cannonsCount.text = cannonsCount_.ToString();
			// Deferred one frame; by then the object may be destroyed, which Unity's overloaded ==
			// null check in Reposition catches.
			MonoBehaviourInstance.ExecuteAtNextFrame(Reposition);
			if (data is SectorWithBaseEntity) {
				_avatar.gameObject.SetActive(true);
				_avatar.SetUser((data as SectorWithBaseEntity).baseInfo.relationship.userName);
			} else {
				_avatar.gameObject.SetActive(false);
			}
			_alienAvatarParent.SetActive(data is AlienAsteroidInfo);
		}
		
		private void Reposition() {
			if (this == null || transform == null) {
				return;
			}
			// The parent is expected to carry an ExtendedUITable and the grandparent a
			// UIDraggablePanel.
			transform.parent.gameObject.GetComponent<ExtendedUITable>().Reposition();
			transform.parent.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
		}
		
		void InitInteractionButtons()
		{
			string hexPopUpName_ = OortUtils.hexSubPopUpByItem(GetData);
			bool isPlayerBase_ = (null != GetData && OortEntityType.USER_ASTEROID == GetData.type);
			// For the player's own asteroid, when ScienceService reports isOwnNube, the name
			// becomes empty, so only a button whose name is empty would show.
			hexPopUpName_ = (isPlayerBase_ && ScienceService.instance.isOwnNube) ? string.Empty : hexPopUpName_;
			
			foreach(GameObject lGO_ in _interactionButtons)
			{
				bool isShow_ = lGO_.name.Equals(hexPopUpName_);
				GameObjectUtils.setActive(lGO_, isShow_);
			}
		}
		
		/// <summary>
		/// A finished tween makes the observer refresh its current data.
		/// </summary>
		void OnTweenFinish(UITweener sender)
		{
			UpdateData();
		}
		
		public void OnItemClick()
		{
			// Clicking an entity that is already selected does nothing.
			if(string.IsNullOrEmpty(_functionName) || GetData.isSelected)
			{
				return;
			}
			// The same function name is sent twice, first with the entity and then with this row's
			// transform.
			AppFacade.UiSendMessageReceiver.SendMessage(_functionName, GetData, SendMessageOptions.DontRequireReceiver);
			AppFacade.UiSendMessageReceiver.SendMessage(_functionName, transform, SendMessageOptions.DontRequireReceiver);
			
			// After 0.3 seconds the entity is selected inside the hex view, unless its ind is -1.
			MonoBehaviourInstance.ExecuteAfterDelay(0.3f, () => {
				if (GetData.ind != -1) {
					OortView2.Instance.SetSelectedItemInHex(GetData.ind);
				}
			});
		}
		
		public void onGotoBaseClick()
		{
			if(!(GetData is SectorWithBaseEntity))
			{
				return;
			}
			// The base is selected before the "base" scene loads.
			BaseModel.SelectBase( (GetData as SectorWithBaseEntity).baseInfo.id );
			Scene.LoadScene("base", false, false, null);
		}
		
		public void onCreateExploration()
		{
			// Uses the shown base and the model's selected sector, not this row's entity.
			SendMissionWithCyborgsPopup.ShowSendExplorers(BaseView2.ShownBaseId,  OortModel.Instance.selectedSector.id);

		}
		
		public void onTransportLordsClick()
		{
			SectorWithBaseEntity swbe_ = GetData as SectorWithBaseEntity;
			if(null == swbe_)
			{
				return;
			}
			
			// A union partner gets a help mission to its own bases, with this base as target.
			// Otherwise the player needs at least two bases of their own, or an alert is shown,
			// before a transport mission over a copy of them opens.
			if(DiplomacyRelationship.UNION == swbe_.baseInfo.relationship.relationship)
			{
				SendMissionWithCaptainsPopup.Show( new MissionAttackPopUpInfo(swbe_.baseInfo.relationship.userName, GoalInfo.HelpGoal, swbe_.baseInfo.relationship.bases, PlayerType.USER, null, (BaseInfo)swbe_.baseInfo) );
			}
			else
			{
				if(BasesService.instance.AllUserBases.Count <= 1)
				{
					PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES", new object[]{  });
					return;
				}
				List<BaseInfo> basesInfo_ = new List<BaseInfo>(BasesService.instance.AllUserBases);
				SendMissionWithCaptainsPopup.Show( new MissionAttackPopUpInfo(swbe_.baseInfo.relationship.userName, GoalInfo.TransportLordsGoal, basesInfo_, PlayerType.USER, null, null) );
			}
		}
		
		public void onShowLocalInfoClick()
		{
			// Shows details for the view's currently selected object rather than this row's
			// entity.
			OortEntityUIView.ShowDetails(OortView2.Instance.SelectedObject.Model);
		}
		
		public void onEspionageEnemyClick()
		{
			SectorWithBaseEntity swbe_ = GetData as SectorWithBaseEntity;
			if(null == swbe_)
			{
				return;
			}
			
			DiplomacyController.showEspionageByUserName(swbe_.baseInfo.relationship.getUserName, swbe_.baseInfo.relationship.playerType, true, swbe_.baseInfo as WarBaseInfo);
		}
		
		public void onEspionageAlienClick()
		{
			AlienAsteroidInfo aai_ = GetData as AlienAsteroidInfo;
			if(null == aai_)
			{
				return;
			}
			
			DiplomacyController.showEspionageByAlien(aai_);
		}
		
		public void onInspectBaseAllyClick()
		{
			SectorWithBaseEntity swbe_ = GetData as SectorWithBaseEntity;
			if(null == swbe_)
			{
				return;
			}
			
			DiplomacyController.WatchPlayerBase(swbe_.baseInfo.relationship.userName, swbe_.baseInfo.id);
		}
		
		public void onInspectBaseEnemyClick()
		{
			SectorWithBaseEntity swbe_ = GetData as SectorWithBaseEntity;
			if(null == swbe_)
			{
				return;
			}
			
			DiplomacyController.WatchPlayerBase(swbe_.baseInfo.relationship.userName, swbe_.baseInfo.id);
		}
		
		public void onAttackEnemyClick()
		{
			SectorWithBaseEntity swbe_ = GetData as SectorWithBaseEntity;
			if(null == swbe_)
			{
				return;
			}
			// Bases in the Kuiper belt cannot be attacked and show a science-required alert
			// instead.
			if ( swbe_.baseInfo.IsInKuiperBelt ) {
				PopUpController.Instance.showAlertWithMessageKey( "SCIENCE_REQUIRED_astromovement_1" );
				return;
			}
			MissionAttackPopUpInfo mapui_ = new MissionAttackPopUpInfo(swbe_.baseInfo.relationship.getUserName, PlayerType.USER, (swbe_.baseInfo as BaseInfo), BasesService.instance.CurrentBase);
			// The default attack pop-up is replaced for neutral owners by a robbery mission over
			// all of the owner's diplomacy bases.
			if(DiplomacyRelationship.NEUTRAL == swbe_.baseInfo.relationship.relationship)
			{
				List<BaseInfo> basesInfoResult_ = ListUtils.convertListTo<BaseInfo>(swbe_.baseInfo.relationship.diplomacyBases);
				mapui_ = new MissionAttackPopUpInfo(swbe_.baseInfo.relationship.getUserName, GoalInfo.RobberyGoal, basesInfoResult_, PlayerType.USER, BasesService.instance.CurrentBase, (swbe_.baseInfo as BaseInfo));
			}
			SendMissionWithCaptainsPopup.Show(mapui_);
		}
		
		public void onAttackAlienClick()
		{
			AlienAsteroidInfo aai_ = GetData as AlienAsteroidInfo;
			if(null == aai_)
			{
				return;
			}
			List<BaseInfo> basesInfoResult_ = ListUtils.convertListTo<BaseInfo>(aai_.baseInfo.relationship.diplomacyBases);
			// Alien targets always get a robbery mission with the ALIEN player type.
			MissionAttackPopUpInfo mapui_ = new MissionAttackPopUpInfo(aai_.baseInfo.relationship.getUserName, GoalInfo.RobberyGoal, basesInfoResult_, PlayerType.ALIEN, BasesService.instance.CurrentBase, null);
			SendMissionWithCaptainsPopup.Show(mapui_);
		}
		
		public void onAttackEmptyAsteroid()
		{
			EmptyAsteroidInfo eai = GetData as EmptyAsteroidInfo;
			
			if(null == eai)
			{
				return;
			}
			
			// The empty asteroid is wrapped as the single EmptyBaseInfo target of a capture
			// mission, with its name localized for the title.
			EmptyBaseInfo ebi_ = new EmptyBaseInfo( eai.name, eai.id, 0, eai.location );
			List<BaseInfo> bisr_ = new List<BaseInfo>();
			bisr_.Add(ebi_);
			
			MissionAttackPopUpInfo mapui_ = new MissionAttackPopUpInfo(AstroLordsLocalization.getValue(eai.name), GoalInfo.CaptureEmptyAsteroid, bisr_, PlayerType.USER, BasesService.instance.CurrentBase, null);
			SendMissionWithCaptainsPopup.Show(mapui_);
		}
		
		public void onGotoEmptyBase()
		{
			// Alien asteroids take the AI-base path instead.
			if(GetData is AlienAsteroidInfo)
			{
				onGotoAiBase();
				return;
			}
			if ( !tryToZoomInAiOrEmptyBase() )
			{
				DiplomacyController.WatchEmptyBase();
			}
		}
		
		private bool tryToZoomInAiOrEmptyBase()
		{
			OortDistanceState oortDistance_ = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>().oortDistanceState;
			// Returns true whenever the radar is shown, even when no zoom happens; it zooms into
			// the selected sector only when the camera-near flag is also set.
			if ((OortDistanceState.ShowRadar & oortDistance_) != 0) 
			{
				if((OortDistanceState.IsCameraNearLocation & oortDistance_) != 0)
				{
					OortController.Instance.radarController.onZoomInClick(OortModel.Instance.selectedSector);
				}
				return true;
			}
			return false;
		}
		
		public void onGotoAiBase()
		{
			if ( !tryToZoomInAiOrEmptyBase() )
			{
				// Falls back to watching the alien owner's base only when the radar is not shown.
				string ownerName_ = (GetData as AlienAsteroidInfo).baseInfo.relationship.getUserName;
				long baseId_ = (GetData as AlienAsteroidInfo).baseInfo.id;
				DiplomacyController.WatchPlayerBase(ownerName_, baseId_);
			}
		}
		public void onTransportationClick()
		{
			OortUiController.Instance.onTransportationClick();
		}
	}
}
