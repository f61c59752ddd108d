/*
 * Fills one news entry from a BaseEventInfo and handles the buttons on it. UpdateView sets the
 * date and title for any event. For an incoming robbery it also fills the attacker, asteroid, loot
 * and damage widgets and marks the item as viewed. The model and the shell container it builds are
 * kept in fields, so the handlers that run later on a button press work on the state from the last
 * UpdateView call. The replay, counter-attack and details handlers cast the stored model to
 * IncomingRobberyEventInfo, so they belong to robbery entries.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Shop;
using UnityEngine;

namespace AstroLords.News
{
    public class EventItemView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _date;

        /// <summary>
        /// Last event passed to UpdateView; the button handlers read it back from here.
        /// </summary>
        private BaseEventInfo _eventModel;

        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private AvatarView _attacker;

        [SerializeField]
        private UISprite _robbedAsterIco;

        [SerializeField]
        private UILabel _robbedAsterName;

        [SerializeField]
        private GameObject _robberySuccess;

        [SerializeField]
        private GameObject _robberyFail;

        [SerializeField]
        private UILabel _robbedShells;

        [SerializeField]
        private GameObject _robbedShellsParent;

        [SerializeField]
        private EntityContainerItemView _robbedEntityPrefab;

        [SerializeField]
        private UITable _robbedEntitiesTable;

        [SerializeField]
        private GameObject _counterAttackEnabled;

        [SerializeField]
        private GameObject _counterAttackDisabled;

        /// <summary>
        /// Item views for non-shell loot, kept across UpdateView calls and passed to
        /// AppUtils.AdjustViewsCount each time so the count matches the current loot.
        /// </summary>
        private readonly List<EntityContainerItemView> _shownRobbedEntities = new List<EntityContainerItemView>();
        /// <summary>
        /// Shell loot from the last robbery; OnShellsPressed opens it as a list, so in the entry
        /// itself shells appear only as a count.
        /// </summary>
        private EntityContainer _robbedShellsContainer;
        private EntityContainer _robbedNotShellsContainer;

        [SerializeField]
        private GameObject _cannonsDestroyedParent;

        [SerializeField]
        private UILabel _cannonsDestroyedCount;

        [SerializeField]
        private GameObject _radarsDestroyedParent;

        [SerializeField]
        private UILabel _radarsDestroyedCount;

        [SerializeField]
        private WaitingArrowWithBlackout _replayWaiting;

        public void UpdateView(BaseEventInfo eventModel)
        {
            _eventModel = eventModel;
            _date.text = _eventModel.time.ToDateTimeString();
        
            // The title comes from the event's localization config and is skipped when the label
            // field is null.
            QuestViewConfig questViewConfig = eventModel.GetLocalizationInfo();
            if (_title != null)
            {
                _title.text = questViewConfig.Title;
            }

            // Only incoming robberies get the detailed widgets and are marked viewed; other event
            // types show just the date and title.
            var incomeRobbery = _eventModel as IncomingRobberyEventInfo;
            if (incomeRobbery != null)
            {
                UpdateRobberyView(incomeRobbery);
                NewsController.SetNewsItemViewed(incomeRobbery.id, null);
            }
        }

        private void UpdateRobberyView(IncomingRobberyEventInfo robbery)
        {
            _attacker.SetUser(robbery.username);

            // The event names the asteroid, so its id is looked up by name among the current
            // player's bases; -1 means no such base, and the icon then falls back to
            // BaseType.NONE.
            var robberyAsteroidId = PlayerModel.CurrPlayer.GetBaseIdByName(robbery.baseName);
            var robberyAsteroidType = robberyAsteroidId == -1 ? BasesConfig.BaseType.NONE : PlayerModel.CurrPlayer.GetBaseModel(robberyAsteroidId).Type;
            if (_robbedAsterIco != null)
            {
                _robbedAsterIco.spriteName = AtlasManager.GetBaseIconPicName(robberyAsteroidType);
            }

            if (_robbedAsterName != null)
            {
                _robbedAsterName.text = robbery.baseName;
            }

            _robberySuccess.SetActive(!robbery.isWin);
            _robberyFail.SetActive(robbery.isWin);

            // A null loot container counts as zero shells, which also hides the shell counter.
            var robbedShellsCount = robbery.robbed != null ? robbery.robbed.GetQuantityByCategory(EntityCategory.Shell) : 0;
            _robbedShells.text = robbedShellsCount.ToString();
            _robbedShellsParent.SetActive(robbedShellsCount > 0);
            // Both containers are made fresh on each call, so loot from an earlier event doesn't
            // carry over; each robbed entry goes into exactly one of them by its category.
            _robbedShellsContainer = new EntityContainer(false);
            _robbedNotShellsContainer = new EntityContainer(false);
            if (robbery.robbed != null)
            {
                foreach (var it in robbery.robbed.Quantities)
                {
                    if (Entity.EntityTypeToCategory(it.Key) == EntityCategory.Shell)
                    {
                        _robbedShellsContainer.Add(it.Key, it.Value);
                    }
                    else
                    {
                        _robbedNotShellsContainer.Add(it.Key, it.Value);
                    }
                }
            }

            // The prefab is only a template for the table rows and stays hidden.
            _robbedEntityPrefab.gameObject.SetActive(false);

            // The loop below indexes _shownRobbedEntities once per non-shell entry, so it relies
            // on this call leaving at least that many views.
            AppUtils.AdjustViewsCount(_shownRobbedEntities,
                                           _robbedEntitiesTable.gameObject,
                                           _robbedEntityPrefab,
                                           _robbedNotShellsContainer.Quantities.Count,
                                           true,
                                           3);

            int i = 0;
            foreach (var it in _robbedNotShellsContainer.Quantities)
            {
                _shownRobbedEntities[i].Show(it.Key, it.Value);
                ++i;
            }

            _robbedEntitiesTable.RepositionAfterSmallDelay();

            // Exactly one of the two counter-attack objects is active, as decided by NewsView for
            // this attacker.
            var enableCounterAttack = NewsView.ShouldShowCounterAttack(robbery.username);
            _counterAttackEnabled.SetActive(enableCounterAttack);
            _counterAttackDisabled.SetActive(!enableCounterAttack);

            // Damage rows are hidden when nothing was destroyed, though their counts are still
            // written.
            _cannonsDestroyedParent.SetActive(robbery.starbase.destroyedCannonCount > 0);
            _cannonsDestroyedCount.text = robbery.starbase.destroyedCannonCount.ToString();
            _radarsDestroyedParent.SetActive(robbery.starbase.destroyedRadarCount > 0);
            _radarsDestroyedCount.text = robbery.starbase.destroyedRadarCount.ToString();
        }

        public void OnShellsPressed()
        {
            // Nothing to list when the last robbery took no shells.
            if (_robbedShellsContainer.Quantities.Count == 0)
            {
                return;
            }

            // Tapping a shell in the list opens the weapon info popup for its entity type.
            EntityContainerView.Show(_robbedShellsContainer, presedItem =>
            {
                WeaponInfoPopup.Show(presedItem.Type, -1, -1, -1, false, -1);
            });
        }

        public void OnPlayReplayPressed()
        {
            _replayWaiting.ShowWaiting();
            var robbery = _eventModel as IncomingRobberyEventInfo;
            // The waiting overlay is hidden when the request calls back, whether or not it
            // succeeded.
            global::Battle.BattleRepeatController.Instance.PlayBattleRepeatRequest(robbery.battleId, string.Empty, success =>
            {
                _replayWaiting.Hide();
            });
        }

        public void OnCounterAttackClick()
        {
            var robbery = _eventModel as IncomingRobberyEventInfo;
            NewsView.ShowCounterAttack(robbery.username);
        }

        public void OnDetailsPressed()
        {
            var robbery = _eventModel as IncomingRobberyEventInfo;

            RobberyMissionInfo mission = null;
            // Finds this event's mission by matching battle ids; missions that aren't robberies or
            // have no result yet are skipped, and the first match wins.
            foreach (var it in PlayerModel.CurrPlayer.Missions.getMissions)
            {
                var robberyMission = it as RobberyMissionInfo;

                if (robberyMission == null || robberyMission.result == null)
                {
                    continue;
                }

                if (robberyMission.result.battleId == robbery.battleId)
                {
                    mission = robberyMission;
                    break;
                }
            }

            // With no matching mission, an alert is shown instead of the popup.
            if (mission == null)
            {
                PopUpController.Instance.showAlertWithMessageKey("MISSION_DOESNT_EXIST");
                return;
            }

            MissionsPopup.Show(mission);
        }
    }
}
