/*
 * Binds a single quest model to an NGUI card and keeps that card in step with the model. SetQuest
 * subscribes the view as an observer and calls UpdateData; later model changes call UpdateData
 * again. UpdateData sets the labels, pictures, action buttons, timer, progress bars and the first
 * page of rewards, and the per-frame Update ticks the countdown. OnEnable and OnDisable add and
 * remove the subscription, so only enabled views get updates. Button handlers turn the player's
 * clicks into QuestsController, ArenaController or popup calls, and the battle calls come back
 * through a callback that refreshes the card.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using ArenaData;
using AstroLords.Cards;
using AstroLords.Observers;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Configuration;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Configuration.Player;
using UnityEngine;
using Arena;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Premium;
using Assets.Scripts.Clean.UI.Controllers;
using Assets.Scripts.Clean.UI.POP_UP;
using AstroLords.Player;
using AstroLords.Premium;

namespace AstroLords.Quests
{
    /// <summary>
    /// A quest card that is notified through IObserver. Most inspector references are optional and
    /// are null-checked before use, so one prefab layout can leave out parts it doesn't show.
    /// Title, Description with its paired labels, RewardTable and UiToggle are used without a check
    /// wherever their code path runs.
    /// </summary>
    public class QuestView : MonoBehaviour, IObserver
    {
        public GameObject CompletedLabel;
        public GameObject FailedLabel;
        public GameObject ArchievedParent;
        public UICheckbox SelectedCheckbox;

        public UISprite BigAdvisorAvatar;
        public UISprite SmallAdvisorAvatar;
        public UILabel Title;

        public GameObject FullDescriptionParent;
        public UIDraggablePanel _fullDescriptionPanel;
        public GameObject CutDescriptionParent;

        public bool _enterBeforeDescriptionAndTip;
        public UILabel Description;

        public UILabel DescriptionWithTip;
        public GameObject FurtherReadingButton;
        public UILabel Tip;
        public GameObject TipFurtherButton;

        /// <summary>
        /// Description and tip text from the last split. The tip stays empty unless the mobile
        /// layout found a tip colour tag.
        /// </summary>
        string _shownDescription;
        string _shownTip;

        public UISprite AssociatedPic;
        public UITexture AssociatedPicFromURL;
        public UIButton AssociatedPicInfoButton;
        public ConfigurableSpriteView QuestPic;

        public GameObject ClaimRewardButton;
        public GameObject CompleteNowButton;
        public GameObject CustomActionButton;

        public GameObject CreateBattleButton;
        public GameObject RejoinBattleButton;

        [SerializeField]
        private GameObject _acceptButtonParent;

        public UILabel CustomActionButtonLabel;

        public GameObject PaidCompleteButton;

        public UITable RewardTable;
        [SerializeField]
        private RewardItemView _rewardPrefab;
        [SerializeField]
        private CenterGameObject _centering;

        /// <summary>
        /// A pool of reward item views that AppUtils.AdjustViewsCount resizes to fit the current
        /// reward page. Its entries are filled by page-relative index.
        /// </summary>
        private List<RewardItemView> RewardItems = new List<RewardItemView>();

        public UIToggle UiToggle;
        public QuestsTabView QuestsTabViewObject;
        public GameObject Tweener;

        public UIToggle _contentToggle;
        public RadioButtonHandler _radioButtonHandler;
        [SerializeField]
        private TutorialControl _tutorialControl;

        /// <summary>
        /// Copied from the view config's Name on each UpdateData.
        /// </summary>
        [HideInInspector]
        public string UniqueQuestName = null;
         
        private QuestModel _quest;
        /// <summary>
        /// These limits don't cut any text. UpdateData only compares lengths against them to decide
        /// whether FurtherReadingButton is shown.
        /// </summary>
        public int FullDescriptionMaxLength = 800;
        public int DescriptionWithTipMaxLength = 400;
        public int TipMaxLength = 300;

        public QuestModel Quest { get { return _quest; } }

        /// <summary>
        /// When true, binding an unviewed, viewable quest queues a viewed request to the server.
        /// </summary>
        [SerializeField]
        private bool _makeViewed = true;
        [SerializeField]
        private GameObject _nextPageBtn;
        [SerializeField]
        private GameObject _prevPageBtn;
        /// <summary>
        /// The number of reward items per page. A value of zero would make the page count division
        /// meaningless.
        /// </summary>
        [SerializeField]
        private int _maxPerPage = 6;

        /// <summary>
        /// _currentPage is zero-based. _pagesCount is recomputed by ShowRewardAtPage and is 0 when
        /// the quest has no reward.
        /// </summary>
        private int _currentPage, _pagesCount;
        /// <summary>
        /// Tracks whether OpenTween has already fired the toggle click, so that open and close are
        /// not sent twice.
        /// </summary>
        private bool _tweenOpened = false;

        [SerializeField]
        private UILabel _archievedCounts;

        [SerializeField]
        private GameObject _timerParent;
        [SerializeField]
        private UILabel _timer;
        [SerializeField]
        private UILabel _timer2;
        /// <summary>
        /// The last whole-second countdown value written to the timer labels. It lets the per-frame
        /// update skip rewriting text within the same second.
        /// </summary>
        private long _prevSecondsLeft = 0L;

        [SerializeField]
        private UITable _progressbarTable;
        /// <summary>
        /// One view per quest progress bar, used in order. The quest's ProgressbarsCount must not
        /// exceed this list's length.
        /// </summary>
        [SerializeField]
        private List<ProgressbarView> _progessbars;
        [SerializeField]
        private ProgressbarView _failingProgessbar;


        /// <summary>
        /// Binds a quest to this view. The observer is first removed from the previous quest so the
        /// old model stops calling UpdateData here. The expanded tween is closed only when the new
        /// quest has a different Id, so rebinding the same quest after an update keeps the card
        /// open. The new quest is then subscribed and drawn at once.
        /// </summary>
        public void SetQuest(QuestModel quest)
        {
            if(_quest != null)
            {
                _quest.RemoveObserver(this);
                if(quest != null && _quest.Id != quest.Id)
                {
                    // Cleared before CloseTween so that nothing runs against the outgoing quest
                    // while the card collapses.
                    _quest = null;
                    CloseTween();
                }
            }

            _quest = quest;
            if(_quest == null)
            {
                Debug.LogError("QuestView.SetQuest");
            }
            _quest.AddObserver(this);
            this.UpdateData(_quest);

            // Only viewable quests that are still unviewed are reported, and only when this view
            // is set to mark quests as viewed.
            if(_quest != null && _makeViewed && _quest.Viewable && !_quest.Viewed)
            {
                QuestsController.Instance.EnqueueQuestViewedRequest(_quest.Id);
            }
        }

        /// <summary>
        /// Paired with OnEnable. A hidden card stops observing, so model changes don't refresh an
        /// inactive view.
        /// </summary>
        void OnDisable()
        {
            if(_quest != null)
            {
                _quest.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Replaces placeholders in a quest text with the quest's data cell values. For each key,
        /// "L{key}" becomes the localized value and "{key}" becomes the raw value. The L form must
        /// be replaced first: "{key}" is a substring of "L{key}", so the reverse order would leave
        /// a stray "L" before a raw value. Example: for key count with value 5, "L{count}" gets the
        /// localization of "5", and then "{count}" becomes "5". Text is returned unchanged when the
        /// quest has no data cells.
        /// </summary>
        public static string InsertQuestCellsValues(QuestModel quest, string text)
        {
            if (quest.DataCells == null)
                return text;

            string toInsert;
            foreach (string dataCellKey in quest.DataCells.Keys)
            {
                string dataCellValue;
                quest.TryGetDataCellStringValue(dataCellKey, out dataCellValue);
                toInsert = "L{" + dataCellKey + "}";
                text = text.Replace(toInsert, AstroLordsLocalization.getValue(dataCellValue));
                toInsert = "{" + dataCellKey + "}";
                text = text.Replace(toInsert, dataCellValue);
            }
            return text;
        }

        /// <summary>
        /// The observer callback and the full redraw. It reads everything from the bound _quest and
        /// ignores the data argument, which is why ResponceForCreateBattleFromCard can pass null.
        /// It sets the status labels, avatar, title, description, pictures and buttons, then the
        /// timer, counts, progress bars and reward page 0. Each call therefore resets reward paging
        /// to the first page.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            QuestViewConfig questViewConfig = _quest.ViewConfig;

            // Completed and Claimed both show the completed label. Archived quests hide both
            // status labels and show the archive block.
            if(CompletedLabel != null)
                CompletedLabel.SetActive(!_quest.Archieved && (_quest.Status == QuestStatus.Completed || _quest.Status == QuestStatus.Claimed));

            if(FailedLabel != null)
                FailedLabel.SetActive(!_quest.Archieved && _quest.Status == QuestStatus.Failed);

            if (ArchievedParent != null)
                ArchievedParent.SetActive(_quest.Archieved);

            if(SelectedCheckbox != null)
                SelectedCheckbox.isChecked = false;
                            
            if (BigAdvisorAvatar != null)
            {
                BigAdvisorAvatar.spriteName = AtlasManager.GetAdvisorPicName(questViewConfig.Advisor);
                BigAdvisorAvatar.MakePixelPerfect();
                // The big avatar is drawn at its native sprite size first, then clamped to fit 116
                // by 100.
                NGUIUtils.ClampSpriteScaleRelatively(BigAdvisorAvatar, 116f, 100f, false);
            }

            if (SmallAdvisorAvatar != null)
            {
                SmallAdvisorAvatar.spriteName = AtlasManager.GetAdvisorPicName(questViewConfig.Advisor);
            }

            Title.text = Quest.LocalizedTitle;

            // Yellow marks a quest the player has not viewed yet. It turns white once the model
            // reports Viewed.
            if(!_quest.Viewed)
            {
                Title.color = Color.yellow;
            }
            else
            {
                Title.color = Color.white;
            }

            // An optional leading newline that is put before both the description and the tip
            // text.
            string enter = _enterBeforeDescriptionAndTip ? "\n" : string.Empty;
            if(Description != null)
            {
                string fullDescription = Quest.LocalizedDescription;

                // Outside the mobile layout, or when no tip tag is found, the tip comes back empty
                // and the single full-description panel is used.
                SeparateDescriptionParagraphs(fullDescription, out _shownDescription, out _shownTip);
                
                bool descriptionIsCut = false;
                if(string.IsNullOrEmpty(_shownTip))
                {
                    Description.text = enter + _shownDescription;

                    descriptionIsCut = _shownDescription.Length > FullDescriptionMaxLength;

                    if(_fullDescriptionPanel != null)
                    {
                        // The scroll panel is reset on the next frame, so the reset comes after
                        // this frame's text change.
                        MonoBehaviourInstance.ExecuteAtNextFrame(() => { _fullDescriptionPanel.ResetPosition(); });
                    }

                    if(FullDescriptionParent != null)
                    {
                        FullDescriptionParent.SetActive(true);
                    }

                    if(CutDescriptionParent != null)
                    {
                        CutDescriptionParent.SetActive(false);
                    } 
                }
                else
                {
                    DescriptionWithTip.text = enter + _shownDescription;
                    Tip.text = enter + _shownTip;

                    if (FullDescriptionParent != null)
                    {
                        FullDescriptionParent.SetActive(false);
                    }

                    if (CutDescriptionParent != null)
                    {
                        CutDescriptionParent.SetActive(true);
                    }

                    // In the split layout, the "further reading" button appears when either part
                    // is longer than its own limit. Example: a 450-character description with a
                    // 100-character tip exceeds 400, so the button is shown.
                    descriptionIsCut = _shownDescription.Length > DescriptionWithTipMaxLength
                        || _shownTip.Length > TipMaxLength;
                }

                if(FurtherReadingButton != null)
                {
                    FurtherReadingButton.SetActive(descriptionIsCut);
                }
            }

            UniqueQuestName = questViewConfig.Name;
            
            // On mobile, a time-capped quest with three or more progress bars uses the URL texture
            // slot and hides the atlas sprite and the QuestPic.
            bool showTimeCappedPic = AppGlobalVariables.MobileUI && _quest.ProgressbarsCount >= 3 && _quest.TimeCapped;
            if (AssociatedPic != null)
            {
                if (showTimeCappedPic)
                {
                    AssociatedPic.gameObject.SetActive(false);
                    if (AssociatedPicInfoButton != null)
                    {
                        AssociatedPicInfoButton.gameObject.SetActive(false);
                    }
                    if (AssociatedPicFromURL != null)
                    {
                        AssociatedPicFromURL.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // A non-null picture URL takes priority over any atlas sprite. The texture is
                    // cleared here rather than loaded.
                    if (questViewConfig.AssociatedPicURL != null)
                    {
                        AssociatedPic.gameObject.SetActive(false);
                        if (AssociatedPicInfoButton != null)
                        {
                            AssociatedPicInfoButton.gameObject.SetActive(false);
                        }
                        if (AssociatedPicFromURL != null)
                        {
                            AssociatedPicFromURL.gameObject.SetActive(true);
                            AssociatedPicFromURL.mainTexture = null;
                        }
                    }
                    else
                    {
                        if (AssociatedPicFromURL != null)
                        {
                            AssociatedPicFromURL.gameObject.SetActive(false);
                        }
                        if (AssociatedPicInfoButton != null)
                        {
                            AssociatedPicInfoButton.gameObject.SetActive(false);
                        }
                        AssociatedPic.gameObject.SetActive(true);

                        // For the atlas sprite, the first associated entity that is set wins:
                        // building, then science, then bullet, then an atlas and sprite named
                        // directly in the config.
                        if (questViewConfig.AssociatedBuilding != null)
                        {
                            AssociatedPic.atlas = AtlasManager.GetBuildingAtlas(questViewConfig.AssociatedBuilding.BuildingType);
                            AssociatedPic.spriteName = AtlasManager.GetEntityPicName(questViewConfig.AssociatedBuilding.BuildingType);
                        }
                        else if (questViewConfig.AssociatedScience != null)
                        {
                            AssociatedPic.atlas = AtlasManager.GetSciencePicAtlas(questViewConfig.AssociatedScience.Name);
                            AssociatedPic.spriteName = AtlasManager.GetSciencePicName(questViewConfig.AssociatedScience.Name);
                        }
                        else if (questViewConfig.AssociatedBullet != null)
                        {
                            AssociatedPic.atlas = AtlasManager.GetBulletAtlas(questViewConfig.AssociatedBullet.BulletType);
                            AssociatedPic.spriteName = AtlasManager.GetEntityPicName(questViewConfig.AssociatedBullet.BulletType);
                        }
                        else
                        {
                            AssociatedPic.atlas = AtlasManager.GetAtlasByName(questViewConfig.AssociatedPicAtlasName);
                            AssociatedPic.spriteName = questViewConfig.AssociatedPicName;
                        }                         
                    }
                    
                }
            }

            if(QuestPic != null)
            {
                if (showTimeCappedPic)
                {
                    QuestPic.gameObject.SetActive(false);
                }
                else
                {
                    QuestPic.gameObject.SetActive(true);

                    if (questViewConfig.AssociatedScience != null)
                    {
                        // A science quest always uses the science icon from the fixed mobile icons
                        // atlas, and the config's URL and picture names are ignored.
                        QuestPic.Show(null, AtlasManager.GetSciencePicName(questViewConfig.AssociatedScience.Name), "MobileIconsAtlas");
                    }
                    else
                    {
                        QuestPic.Show(questViewConfig.AssociatedPicURL, questViewConfig.AssociatedPicName, questViewConfig.AssociatedPicAtlasName);
                    }
                }
            }

            if(_acceptButtonParent != null)
            {
                // The accept button is shown only for quests that can still be accepted to start
                // tutorial steps and are not finished.
                _acceptButtonParent.SetActive(_quest.CanAcceptToStartTutorialSteps && !_quest.IsFinished);
            }

            // A completed or acceptable quest hides every other action button. Claim is shown only
            // when Completed. This whole block is nested under the ClaimRewardButton check, so a
            // layout without that button leaves the others untouched here.
            if(_quest.Status == QuestStatus.Completed || _quest.CanAcceptToStartTutorialSteps)
            {
                if (ClaimRewardButton != null)
                {
                    ClaimRewardButton.gameObject.SetActive(_quest.Status == QuestStatus.Completed);
                    if(CompleteNowButton != null)
                    {
                        CompleteNowButton.SetActive(false);
                    }
                    if(CustomActionButton != null)
                    {
                        CustomActionButton.SetActive(false);
                    }
                    if(CreateBattleButton != null)
                    {
                        CreateBattleButton.SetActive(false);
                    }
                    if(RejoinBattleButton != null)
                    {
                        RejoinBattleButton.SetActive(false);
                    }
                }
            }
            else
            {
                if(ClaimRewardButton != null)
                {
                    ClaimRewardButton.SetActive(false);

                    if (_quest.Status == QuestStatus.Started)
                    {
                        EntityContainer questFinishPrice = _quest.Config.GetQuestFinishOrFailNowPrice();
                        // This is true when the finish price is deuterium alone at zero quantity.
                        // Such a price hides the complete-now button in the same way as a missing
                        // or empty price.
                        bool needsOnlyDeuteriumForFree = (questFinishPrice != null && questFinishPrice.Quantities.ContainsKey(EntityType.Deuterium)
                             && questFinishPrice.Quantities.Count == 1
                             && questFinishPrice.GetQuantityInEntityType(EntityType.Deuterium) == 0);
                        if (CompleteNowButton != null)
                        {
                            CompleteNowButton.SetActive(questFinishPrice != null 
                                && !questFinishPrice.IsEmpty 
                                && !needsOnlyDeuteriumForFree);
                        }
                    }
                    else
                    {
                        if (CompleteNowButton != null)
                        {
                            CompleteNowButton.SetActive(false);
                        }
                    }

                    // At present the custom action is only the rate-game quest, and it is shown
                    // only while that quest is Started.
                    if (IsCustomActionButtonEnabled(_quest.Name) && _quest.Status == QuestStatus.Started)
                    {
                        if(CustomActionButtonLabel != null)
                        {
                            CustomActionButtonLabel.text = GetCustomActionButtonText(_quest.Name);
                        }
                        if(CustomActionButton != null)
                        {
                            CustomActionButton.SetActive(true);
                        }
                    }
                    else
                    {
                        if(CustomActionButton != null)
                        {
                            CustomActionButton.SetActive(false);
                        }
                    }

                    // Battle buttons need a Started quest that has data cells and a battle preset.
                    // Create is shown when no battle exists yet, and Rejoin is shown when one
                    // does.
                    if(_quest.DataCells != null && _quest.Status == QuestStatus.Started && !string.IsNullOrEmpty(_quest.BattlePreset))
                    {
                        if (!_quest.BattleExists)
                        {
                            if(CreateBattleButton != null)
                            {
                                CreateBattleButton.SetActive(true);
                            }
                            if(RejoinBattleButton != null)
                            {
                                RejoinBattleButton.SetActive(false);
                            }
                        }
                        else
                        {
                            if(CreateBattleButton != null)
                            {
                                CreateBattleButton.SetActive(false);
                            }
                            if(RejoinBattleButton != null)
                            {
                                RejoinBattleButton.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        if(CreateBattleButton != null)
                        {
                            CreateBattleButton.SetActive(false);
                        }
                        if(RejoinBattleButton != null)
                        {
                            RejoinBattleButton.SetActive(false);
                        }
                    }
                }
            }

            // The paid complete button is a developer tool. It appears for Started quests only
            // when the client role is at least MinRoleDeveloper.
            bool renderPaidCompleteButton = _quest.Status == QuestStatus.Started;
            if (AppGlobalVariables.ClientRole < ConfigClientRoles.MinRoleDeveloper)
                renderPaidCompleteButton = false;
            if(PaidCompleteButton != null)
            {
                PaidCompleteButton.SetActive(renderPaidCompleteButton);
            }

            ShowTimer();
            ShowArchievedCounts();
            ShowProgressbar();
            ShowFailingProgressbar();

            if (AssociatedPic != null)
            {
                AssociatedPic.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(AssociatedPic, 80f, 80f, false);
            }

            if (AssociatedPic != null)
            {
                AssociatedPic.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(AssociatedPic, 80f, 80f, false);
            }

            if(_tutorialControl != null)
            {
                TutorialControl.SetTutorialControlName(_quest.Name, _tutorialControl.transform);
            }

            // Always goes back to the first reward page after a redraw.
            ShowRewardAtPage(0);

            if(_centering != null)
            {
                // Centering is switched on a frame later so it runs after this frame's layout
                // changes.
                MonoBehaviourInstance.ExecuteAtNextFrame(() =>
                    {
                        _centering.Center = true;
                    });
            }
        }

        /// <summary>
        /// On mobile, splits a description at its last "[FF9933]" colour tag. Everything before the
        /// tag is the description. The tip runs from the tag up to, but not including, the last
        /// "[-]", so it keeps its opening colour tag. Example: "Build it.[FF9933]Hint[-]" gives the
        /// description "Build it." and the tip "[FF9933]Hint". Without the tag, or outside the
        /// mobile UI, the whole text is the description and the tip is empty.
        /// </summary>
        void SeparateDescriptionParagraphs(string fullDescription, out string description, out string tip)
        {
            int tipStart = fullDescription.LastIndexOf("[FF9933]");
            int tipEnd = fullDescription.LastIndexOf("[-]");

            if(tipStart == -1 || !AppGlobalVariables.MobileUI)
            {
                description = fullDescription;
                tip = string.Empty;
                return;
            }

            description = fullDescription.Remove(tipStart);
            tip = fullDescription.Substring(tipStart, tipEnd - tipStart);
        }

        /// <summary>
        /// Shows one page of rewards. The rewards are numbered in one order: quantity entities,
        /// card identifiables, the award, the premium service and the base reward. Only indices
        /// from firstIndex to lastIndex are drawn into the pooled views. Example: 8 items with 6
        /// per page give 2 pages. Page 1 shows min(6, 8 − 6) = 2 items, indices 6 and 7, which go
        /// into RewardItems[0] and RewardItems[1]. Each optional reward adds one index when
        /// present.
        /// </summary>
        void ShowRewardAtPage(int page)
        {
            if(RewardTable == null)
            {
                return;
            }

            _currentPage = page;
            QuestReward questReward = _quest.GetQuestRewards();

            if (questReward != null && RewardTable != null)
            {
                bool hasAward = !string.IsNullOrEmpty(questReward.Award);
                bool hasPremiumService = !string.IsNullOrEmpty(questReward.PremiumServiceName);
                bool hasBaseReward = questReward.RewardBaseType != BasesConfig.BaseType.NONE;
                int itemsToShow = questReward.Entities.Quantities.Count 
                    + questReward.Entities.Identifiables.Count 
                    + (hasAward ? 1 : 0) 
                    + (hasPremiumService ? 1 : 0) 
                    + (hasBaseReward ? 1 : 0);

                // The page count is the item count divided by the page size, rounded up, so a
                // partial last page still counts.
                _pagesCount = Mathf.CeilToInt((float) itemsToShow / (float)_maxPerPage);
                itemsToShow = Mathf.Min(_maxPerPage, itemsToShow - _currentPage * _maxPerPage);
                int firstIndex = _currentPage * _maxPerPage;
                int lastIndex = firstIndex + itemsToShow - 1;


                // Resizes the pool to exactly this page's item count before filling it by
                // page-relative index.
                AppUtils.AdjustViewsCount<RewardItemView>(RewardItems, RewardTable.gameObject, _rewardPrefab, itemsToShow, true);

                int i = 0;

                foreach (EntityType entityType in questReward.Entities.Quantities.Keys)
                {
                    int count = questReward.Entities.GetQuantityInEntityType(entityType);

                    if (firstIndex <= i && i <= lastIndex)
                    {
                        // The running index i counts across all reward kinds, so i - firstIndex
                        // maps the global position to a slot in the pool.
                        RewardItems[i - firstIndex].ShowEnumerableReward(entityType, count);
                    }

                    ++i;
                }

                foreach (CardModel card in questReward.Entities.Identifiables)
                {
                    if (firstIndex <= i && i <= lastIndex)
                    {
                        RewardItems[i - firstIndex].ShowIdentifiableReward(card);
                    }
                    ++i;
                }

                if (hasAward)
                {
                    if (firstIndex <= i && i <= lastIndex)
                    {
                        RewardItems[i - firstIndex].ShowAchievment(questReward.Award);
                    }
                    ++i;
                }

                if (hasPremiumService)
                {
                    if (firstIndex <= i && i <= lastIndex)
                    {
                        RewardItems[i - firstIndex].ShowPremiumService(questReward.PremiumServiceName, questReward.PremiumServiceDuration, false);
                    }
                    ++i;
                }

                if (hasBaseReward)
                {
                    if (firstIndex <= i && i <= lastIndex)
                    {
                        RewardItems[i - firstIndex].ShowAsteroidReward(questReward.RewardBaseType);
                    }
                    ++i;
                }
            }
            else
            {
                // A quest with no reward has zero pages, so both paging buttons are hidden below.
                _pagesCount = 0;
            }

            // The table is repositioned at once and again after a short delay, so items placed
            // this frame are laid out both now and after they settle.
            MonoBehaviourInstance.RepositionAfterSmallDelay(RewardTable);

            RewardTable.Reposition();

            // Next is shown while a later page exists and Prev from page 1 on. These buttons are
            // the only way to reach NextPage and PrevPage within range.
            if (_nextPageBtn != null && _prevPageBtn != null)
            {
                _nextPageBtn.SetActive(_currentPage < _pagesCount - 1);
                _prevPageBtn.SetActive(_currentPage >= 1);
            }
        }

        public void NextPage(GameObject sender)
        {
            ShowRewardAtPage(_currentPage + 1);
        }

        public void PrevPage(GameObject sender)
        {
            ShowRewardAtPage(_currentPage - 1);
        }
    
        public void DebugMakeComplete()
        {
            QuestsController.Instance.SendDebugMakeCompleteRequest(_quest.Id);
        }

        /// <summary>
        /// Asks for confirmation with the finish-or-fail-now price, and the answer goes to
        /// OnFinishNowConfirmed.
        /// </summary>
        public void OnFinishNowPressed()
        {
            string message = AstroLordsLocalization.getValue("QUESTS_COMPLETE_NOW_QUESTION");
            SpendingConfirmationPopup.Show(OnFinishNowConfirmed, message, _quest.Config.GetQuestFinishOrFailNowPrice());
        }

        public void OnFinishNowConfirmed(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }

            // The deuterium flag reflects whether the config defines a deuterium finish price, not
            // which resources the popup showed.
            bool usedDeuterium = _quest.Config.GetQuestFinishNowDeuteriumPrice() != null;
            QuestsController.Instance.SendCompleteNow(_quest.Id, usedDeuterium);
        }

        /// <summary>
        /// Claiming is blocked only when the reward grants a general-targeted premium service and
        /// the player has no generals.
        /// </summary>
        public void OnClaimPressed()
        {
            if (!ClaimingImpossibleNoGeneralsForPremiumService())
            {
                ShowRewardWindow(_quest.Id);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("QUESTS_CANT_CLAIM_REWARD_NO_GENERAL_FOR_PREMIUM");
            }
        }

        /// <summary>
        /// Checks run in this order: minibots first, then the location of generals. A battle is
        /// created only when none exists. Success or failure comes back through
        /// ResponceForCreateBattleFromCard.
        /// </summary>
        public void OnCreateBattlePressed()
        {
            if (AllCapsHaveNoMicrochips())
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughMinibotsInShip);
                return;
            }
            if (CheckForBusyGenerals())
            {
                PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
            }
            else
            {
                if (!_quest.BattleExists)
                {
                    ArenaController.CreateBattle(_quest.Id, ResponceForCreateBattleFromCard);
                }
            }
        }

        /// <summary>
        /// Returns true when every owned lord is low on minibots. It also returns true when the
        /// player owns no lords at all.
        /// </summary>
        private bool AllCapsHaveNoMicrochips()
        {
            foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLords)
            {
                if (!lord.IsLowOnMinibots)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the waiting popup before joining. On failure the shared callback hides it, and on
        /// success the popup is left up while the lobby opens.
        /// </summary>
        public void OnRejoinBattlePressed()
        {
            if (CheckForBusyGenerals())
            {
                PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
            }
            else
            {
                if (_quest.BattleExists)
                {
                    WaitingTimerPopup.Show();
                    string battleId = (_quest.BattleId);
                    ArenaController.JoinBattle(battleId, PresetBattleModel.LobbyTypeEnum.Battle, ResponceForCreateBattleFromCard);                    
                }
            }
        }

        /// <summary>
        /// Shared by create and join. The card is redrawn first so the battle buttons match the new
        /// state, then the waiting popup is hidden on failure or the lobby is opened on success.
        /// </summary>
        void ResponceForCreateBattleFromCard(bool success)
        {
            UpdateData(null);
            if (!success)
            {
                WaitingTimerPopup.Hide();
                return;
            }
            LoadArenaLobby();

        }

        void LoadArenaLobby()
        {
            BattleLobbyView.ShowFromPresetBattle();
        }

        /// <summary>
        /// Returns false as soon as any owned lord is positioned at a BASE location, and true
        /// otherwise. A player with no lords passes this check.
        /// </summary>
        private bool CheckForBusyGenerals()
        {
            bool checkOk = true;
            foreach (LordInfo lord in AstroLords.Player.PlayerModel.CurrPlayer.OwnLords)
            {
                if (lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
                {
                    checkOk = false;
                }
            }
            return checkOk;
        }

        /// <summary>
        /// Expands the reward's premium service into its component services. It returns true only
        /// when at least one of them is applied to a general and the player's generals count is
        /// zero. A reward without a premium service never blocks claiming.
        /// </summary>
        private bool ClaimingImpossibleNoGeneralsForPremiumService()
        {
            string premiumServiceName = Quest.GetQuestRewards().PremiumServiceName;
            if (string.IsNullOrEmpty(premiumServiceName))
                return false;

            bool containsGeneralService = false;
            foreach (string serviceName in PremiumServicesConfig.GetAllServicesInService(premiumServiceName))
            {
                if (PremiumServicesConfig.Instance.Configs[serviceName].Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_GENERAL)
                {
                    containsGeneralService = true;
                }
            }
            if (!containsGeneralService)
                return false;

            if(PlayerModel.CurrPlayer.GeneralsCount == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These two methods must agree: the button is enabled only for quest names that
        /// GetCustomActionButtonText gives a label for.
        /// </summary>
        private bool IsCustomActionButtonEnabled(string questName)
        {
            return questName == QuestsConfig.RateGame;
        }

        private string GetCustomActionButtonText(string questName)
        {
            if(questName == QuestsConfig.RateGame)
            {
                return AstroLordsLocalization.getValue("MISSIONS_RATE_GAME_TITLE");
            }

            return string.Empty;
        }

        public void OnCustomButtonPressed()
        {
            if(_quest.Name == QuestsConfig.RateGame)
            {
                // The Id is read into a local first, so the value passed to the app store request
                // doesn't depend on what closing the window changes.
                long questId = _quest.Id;
                EventsQuestsView.Instance.OnClosePressed();
                RateGameController.Instance.GoToAppStore(questId);

                return;
            }
        }

        /// <summary>
        /// Static so that other views can open the reward popup by Id. It does nothing unless the
        /// quest exists and is Completed. The award sound plays only when both the sound and game
        /// controllers exist.
        /// </summary>
        public static void ShowRewardWindow(long questId)
        {
            QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
            if (quest == null || quest.Status != QuestStatus.Completed)
            {
                Debug.Log("QuestView.ShowRewardWindow error");
                return;
            }

            if (SoundController.Instance != null && GameController.Instance != null)
            {
                SoundController.Instance.PlayGameSound(GameController.Instance.transform.position, SoundModel.SoundTypes.popup_take_award);
            }

            QuestRewardInfoPopup.Show(quest);
        }

        /// <summary>
        /// Any toggle click marks the quest viewed, whether it opens or closes the card, and then
        /// tells the owning tab which card was clicked.
        /// </summary>
        public void OnQuestToggleClicked(bool questChecked)
        {
            if(_quest != null)
            {
                QuestsController.Instance.EnqueueQuestViewedRequest(_quest.Id);
            }

            QuestsTabViewObject.OnQuestToggleClicked(this);
        }

        /// <summary>
        /// Expands the card by sending an "OnClick" message to the toggle, as a click would. The
        /// flag keeps a second call from toggling it closed again.
        /// </summary>
        public void OpenTween()
        {
            if(_tweenOpened)
            {
                return;
            }

            UiToggle.SendMessage("OnClick");
            _tweenOpened = true;
        }

        /// <summary>
        /// Collapses the card by unchecking the radio handler without a user click. It does nothing
        /// unless OpenTween opened it.
        /// </summary>
        public void CloseTween()
        {
            if(!_tweenOpened)
            {
                return;
            }

            if(_radioButtonHandler != null)
            {
                _radioButtonHandler.SetCheckProgramatically(false);
            }

            _tweenOpened = false;
        }

        /// <summary>
        /// Asks both the reward table and a parent UITable, if there is one, to lay out again so
        /// the card's height change reaches the list.
        /// </summary>
        public void RewardTableReposition()
        {
            RewardTable.repositionNow = true;

            if(transform.parent.GetComponent<UITable>() != null)
            {
                transform.parent.GetComponent<UITable>().repositionNow = true;
            }
        }

        /// <summary>
        /// The events window is closed before the accept request is sent. The request is sent only
        /// when the quest can still be accepted.
        /// </summary>
        public void OnAcceptPressed()
        {
            EventsQuestsView.Instance.OnClosePressed();
            if(_quest.CanAcceptToStartTutorialSteps)
            {
                QuestsController.Instance.AcceptQuest(_quest.Id);
            }
        }

        /// <summary>
        /// Each time the card becomes active, the expanding part starts collapsed with zero height
        /// and hidden. The reward template stays inactive so only pooled copies show. Observation
        /// of a bound quest resumes.
        /// </summary>
        void OnEnable()
        {
            if(Tweener != null)
            {
                Tweener.SetActive(false);

                Tweener.transform.localScale = new Vector3(Tweener.transform.localScale.x,
                    0,
                    Tweener.transform.localScale.z);
            }

            if(_rewardPrefab != null)
            {
                _rewardPrefab.gameObject.SetActive(false);
            }

            if(_quest != null)
            {
                _quest.AddObserver(this);
            }
        }

        /// <summary>
        /// Runs every frame. UpdateTimer writes text only when the whole-second countdown changes.
        /// </summary>
        void Update()
        {
            UpdateTimer();
        }

        /// <summary>
        /// For archived quests, shows completed and failed counts, each only when above zero.
        /// Example: ClaimedCount 2 and FailedCount 0 give only the completed line. When both are
        /// above zero, the two lines are joined by a newline. With both at zero, the label is empty
        /// but still active.
        /// </summary>
        private void ShowArchievedCounts()
        {
            if(_archievedCounts == null)
            {
                return;
            }

            if(_quest.Archieved)
            {
                _archievedCounts.gameObject.SetActive(true);

                string claimedText;
                if(_quest.ClaimedCount > 0)
                {
                    claimedText = string.Format("[12CC26]{0}[-]:{1}", AstroLordsLocalization.getValue("MISSIONS_COMPLETED_TITLE"), _quest.ClaimedCount);
                }
                else
                {
                    claimedText = string.Empty;
                }

                string failedText;
                if(_quest.FailedCount > 0)
                {
                    failedText = string.Format("[E81747]{0}[-]:{1}", AstroLordsLocalization.getValue("MISSIONS_FAILED_TITLE"), _quest.FailedCount);
                }
                else
                {
                    failedText = string.Empty;
                }

                if(claimedText == string.Empty)
                {
                    _archievedCounts.text = failedText;
                }
                else if(failedText == string.Empty)
                {
                    _archievedCounts.text = claimedText;
                }
                else
                {
                    _archievedCounts.text = claimedText + "\n" + failedText;
                }
            }
            else
            {
                _archievedCounts.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The timer is shown only for unarchived, time-capped Started or Prestarted quests whose
        /// expiry is still in the future. In that case it is filled at once rather than waiting for
        /// the next Update.
        /// </summary>
        private void ShowTimer()
        {
            if(!_quest.Archieved 
                && _quest.TimeCapped 
                && _quest.ExpirationTime > AppGlobalVariables.ServerTick
                && (_quest.Status == QuestStatus.Started || _quest.Status == QuestStatus.Prestarted))
            {
                if (_timerParent != null)
                {
                    _timerParent.SetActive(true);
                }
                if (_timer2 != null)
                {
                    _timer2.gameObject.SetActive(true);
                }
                UpdateTimer();
            }
            else
            {
                if (_timerParent != null)
                {
                    _timerParent.SetActive(false);
                }
                if (_timer2 != null)
                {
                    _timer2.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateTimer()
        {
            if(_quest == null)
            {
                return;
            }

            if (_quest.TimeCapped
                && (_quest.Status == QuestStatus.Started || _quest.Status == QuestStatus.Prestarted))
            {
                // Remaining time in whole seconds, clamped at zero once expired or archived. It is
                // used only to detect a change of second, while the labels are formatted from the
                // raw tick difference.
                long secondsLeft = (_quest.ExpirationTime - AppGlobalVariables.ServerTick) / 1000;
                if(secondsLeft < 0 || _quest.Archieved)
                {
                    secondsLeft = 0;
                }
                if(_prevSecondsLeft != secondsLeft)
                {
                    if(_timer != null)
                    {
                        _timer.text = (_quest.ExpirationTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
                    }
                    if (_timer2 != null)
                    {
                        _timer2.text = (_quest.ExpirationTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
                    }
                    _prevSecondsLeft = secondsLeft;
                }
            }
        }

        /// <summary>
        /// Fills the first ProgressbarsCount views from the quest, and the same index i then
        /// continues so that every remaining view is disabled.
        /// </summary>
        private void ShowProgressbar()
        {
            if(_progessbars == null || _progessbars.Count == 0)
            {
                return;
            }

            int i = 0;
            for(; i < _quest.ProgressbarsCount; ++i)
            {
                _progessbars[i].Init(_quest.GetProgressbarValue(i), _quest.GetProgressbarMaxValue(i), _quest.GetProgressbarEntity(i), _quest.GetProgressbarTitle(i));
            }
            for(; i < _progessbars.Count; ++i)
            {
                _progessbars[i].Disable();
            }

            // Repositioned after a delay so that enabling and disabling bars has taken effect
            // first.
            if(_progressbarTable != null)
            {
                MonoBehaviourInstance.RepositionAfterSmallDelay(_progressbarTable);
            }
        }

        private void ShowFailingProgressbar()
        {
            if(_failingProgessbar == null)
            {
                return;
            }

            // The failing bar carries no entity icon, so EntityType.None is passed.
            if(_quest.HasFailingProgressbar)
            {
                _failingProgessbar.Init(_quest.FailingProgressbarValue, _quest.FailingProgressbarMaxValue, EntityType.None, _quest.FailingProgressbarTitle);
            }
            else
            {
                _failingProgessbar.Disable();
            }
        }

        public void OnDetailsPressed()
        {
            EventsQuestsView.Instance.OnQuestDetailsPressed(_quest);
        }

        public void OnShowDescription()
        {
            string text = Quest.LocalizedDescription;
            EventsQuestsView.Instance.OnTextDetailsPressed(text, _quest);
        }
        
        /// <summary>
        /// Forces the accept button visible and hides the other action buttons, as the completed
        /// branch of UpdateData does. The next UpdateData recomputes all of them from the quest
        /// state. The other buttons are changed only when ClaimRewardButton is assigned.
        /// </summary>
        public void SetAcceptButton()
        {
            if(_acceptButtonParent != null)
            {
                _acceptButtonParent.SetActive(true);
            }

            if(ClaimRewardButton != null)
            {
                ClaimRewardButton.gameObject.SetActive(_quest.Status == QuestStatus.Completed);
                if(CompleteNowButton != null)
                {
                    CompleteNowButton.SetActive(false);
                }
                if(CustomActionButton != null)
                {
                    CustomActionButton.SetActive(false);
                }
                if(CreateBattleButton != null)
                {
                    CreateBattleButton.SetActive(false);
                }
                if(RejoinBattleButton != null)
                {
                    RejoinBattleButton.SetActive(false);
                }
            }
        }
    }
}
