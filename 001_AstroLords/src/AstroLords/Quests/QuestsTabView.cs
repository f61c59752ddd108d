/*
 * Shows the player's quests in one of two tabs, current or finalized, filtered by the advisors
 * enabled in EventsQuestsView and sorted newest first. ShowTab is the single rebuild path. Tab
 * buttons, the status combobox, advisor filter changes and model notifications (through the
 * observer registration made in OnEnable) all end there. It rebuilds the viewed list, queues
 * viewed requests for hidden active quests, recomputes per-advisor counts and labels, refreshes
 * the rows and updates the combobox count texts. Rows are either handled by the AppUtils
 * endless-scroll helpers, which Update also calls every frame, or destroyed when a dynamic content
 * panel is assigned.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Quests
{
    public class QuestsTabView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Active while the finalized tab is shown; ArchievedTabBlackout does the reverse, so each
        /// blackout is on while the other tab is displayed.
        /// </summary>
        public UISprite CurrentTabBlackout;
        public UISprite ArchievedTabBlackout;
        
        [SerializeField] private PopupListWithIcons _statusFilterCombobox;
        [SerializeField] private UITable _questsTable;
        [SerializeField] private GameObject _questsParent;
        public QuestView QuestViewPrefab;
        [SerializeField] private PaginationView _pagination;
        /// <summary>
        /// Page size handed to the endless-scroll helpers together with _currOffset.
        /// </summary>
        [SerializeField] private int _pageSize;
        [SerializeField] private UIDraggablePanel _draggablePanel;
        [SerializeField] private UIGrid _grid;
        [SerializeField] private UISprite _startScrollHlp;
        [SerializeField] private UISprite _endScrollHlp;
        /// <summary>
        /// Scroll offset passed by ref to the AppUtils helpers, which may change it; ShowTab zeroes
        /// it only when the tab actually switches.
        /// </summary>
        private int _currOffset;
        private int _shownPage;
        public UILabel CurrentCountLabel;
        public UILabel CompletedCountLabel;
        public UIDraggablePanel QuestsDraggablePanel;
        public RadioButtonController UniqueQuestSelectionController;
        public AstroLords.UI.DynamicContentUIPanel DynamicContentPanel;

        /// <summary>
        /// True while the finalized tab is displayed; rebuilds triggered by filter or model changes
        /// keep this value.
        /// </summary>
        private bool _completedTabShown;

        /// <summary>
        /// Quests currently rendered, rebuilt by GetQuestsToShow and then pruned in place by
        /// UpdateCounts.
        /// </summary>
        private List<QuestModel> _viewedQuestList;
        private List<QuestView> _questViews = new List<QuestView>();
        /// <summary>
        /// Quest whose row toggle was last checked, or null once that same quest is unchecked.
        /// </summary>
        private QuestModel _openedQuest;

        /// <summary>
        /// Set in Awake, so the most recently awakened instance is the one returned.
        /// </summary>
        public static QuestsTabView Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            if(CurrentTabBlackout != null)
                CurrentTabBlackout.gameObject.SetActive(false);
            if(ArchievedTabBlackout != null)
                ArchievedTabBlackout.gameObject.SetActive(false);
            // The prefab stays inactive so it never appears as a row itself.
            QuestViewPrefab.gameObject.SetActive(false);

            // Builds the combobox entries once, with index 0 (the current tab) selected.
            UpdateStatusFilter(true);
        }

        private void UpdateStatusFilter(bool initial)
        {
            if (_statusFilterCombobox != null)
            {
                // Counts are passed as lambdas, so each read returns the model's value at that
                // moment rather than a snapshot taken here.
                var secondaryTexts = new List<System.Func<string>>();
                secondaryTexts.Add(() => QuestsModel.Instance.ActiveQuestsCount.ToString());
                secondaryTexts.Add(() => QuestsModel.Instance.ShownArchievedQuestsCount.ToString());
                if (initial)
                {
                    var icons = new List<string>();
                    var texts = new List<string>();
                    // Entry 0 is the current tab with no icon and entry 1 is finalized, matching
                    // the SelectedInd == 1 test in OnTabComboboxChanged.
                    icons.Add(string.Empty);
                    texts.Add(AstroLordsLocalization.getValue("MISSIONS_CURRENT_TITLE"));
                    icons.Add("3icon");
                    texts.Add(AstroLordsLocalization.getValue("MISSIONS_FINALIZED_TITLE"));
                    _statusFilterCombobox.SetItems(icons, null, texts, secondaryTexts, 0);
                }
                else
                {
                    // Later refreshes replace only the count texts and keep the current selection.
                    _statusFilterCombobox.SetSecondaryTexts(secondaryTexts);
                }
            }
        }

		private void SubscribeHandlers()
        {
            EventsQuestsView.OnAdvisorFilterChanged += OnFilterChanged;
        }

        private void UnsubscribeHandlers()
        {
            EventsQuestsView.OnAdvisorFilterChanged -= OnFilterChanged;
        }

        public void OnCurrentTabPressed()
        {
            ShowTab(false);
        }

        public void OnCompletedTabPressed()
        {
            ShowTab(true);
        }

        public void OnTabComboboxChanged()
        {
            // Combobox index 1 is the finalized entry; any other index shows current quests.
            ShowTab(_statusFilterCombobox.SelectedInd == 1);
        }

        private void OnFilterChanged(Advisors changedAdvisor)
        {
            // While the events tab is active, advisor changes do not rebuild this view.
            if(EventsQuestsView.Instance.EventsTabActive)
                return;
            // Rebuilds the same tab with the new advisor selection.
            ShowTab(_completedTabShown);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Opening the view always starts on the current tab.
            ShowTab(false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // The registration lasts while the object is enabled; OnDisable undoes both steps.
            QuestsModel.Instance.AddObserver(this);
            SubscribeHandlers();
        }

        private void OnDisable()
        {
            UnsubscribeHandlers();
            // The model may already be gone during teardown, so removal is skipped in that case.
            if (QuestsModel.Instance != null) 
            {
                QuestsModel.Instance.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Observer callback: any change in the quests model re-renders whichever tab is showing.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            ShowTab(_completedTabShown);
        }

        /// <summary>
        /// Recounts quests per advisor for both tabs and sends the shown tab's counts to
        /// EventsQuestsView. It fills the total, current and completed labels and prunes
        /// _viewedQuestList.
        /// </summary>
        private void UpdateCounts()
        {
            var totalCount = 0;
            var currentCount = 0;
            var completedCount = 0;
            // The arrays are indexed by (int)advisor, so the Advisors values must run from 0 to
            // one less than their count.
            var currentAdvisorCounts = new int[Enum.GetValues(typeof(Advisors)).Length];
            var completedAdvisorCounts = new int[Enum.GetValues(typeof(Advisors)).Length];
            var questsToCheck = _completedTabShown ? QuestsModel.Instance.ArchievedQuests : QuestsModel.Instance.ActiveQuests;
            foreach (var quest in QuestsModel.Instance.ActiveQuests)
            {
                foreach (Advisors advisor in Enum.GetValues(typeof(Advisors)))
                {
                    // QuestFilter passes any visible quest when the list holds ALL. A visible
                    // quest of advisor A therefore increments both slot A and slot ALL, and the
                    // ALL slot counts every visible quest.
                    if (QuestFilter(quest, new List<Advisors>() {advisor}))
                    {
                        currentAdvisorCounts[(int) advisor]++;
                    }
                }
            }

            foreach (var quest in QuestsModel.Instance.ArchievedQuests)
            {
                foreach (Advisors advisor in Enum.GetValues(typeof(Advisors)))
                {
                    if (QuestFilter(quest, new List<Advisors>() {advisor}))
                    {
                        // Finalized quests are weighted by claims plus failures. For example, a
                        // quest with ClaimedCount 2 and FailedCount 1 adds 3 to its advisor's slot
                        // and 3 to ALL.
                        completedAdvisorCounts[(int) advisor] += quest.ClaimedCount + quest.FailedCount;
                    }
                }
            }

            // Iterating backwards keeps the indices valid while removing. Quests whose presence in
            // the archived list disagrees with the shown tab are dropped.
            for (var i = _viewedQuestList.Count - 1; i >= 0; i--)
            {
                if (!QuestFilter(_viewedQuestList[i], _completedTabShown))
                {
                    _viewedQuestList.RemoveAt(i);
                }
            }

            // The ALL slots give the tab totals; for example, 5 current and 12 completed produce a
            // total label of 17.
            currentCount += currentAdvisorCounts[(int)Advisors.ALL];
            completedCount += completedAdvisorCounts[(int)Advisors.ALL];
            
            totalCount = currentCount+completedCount;

            if (_completedTabShown)
                EventsQuestsView.Instance.SetCountsForAdvisors(completedAdvisorCounts);
            else
                EventsQuestsView.Instance.SetCountsForAdvisors(currentAdvisorCounts);
            
            if (EventsQuestsView.Instance.TotalCountLabel != null)
                EventsQuestsView.Instance.TotalCountLabel.text = totalCount.ToString();
            if (CurrentCountLabel != null)
                CurrentCountLabel.text = currentCount.ToString();
            if (CompletedCountLabel != null)
                CompletedCountLabel.text = completedCount.ToString();
        }

        /// <summary>
        /// The order of steps matters: UpdateCounts prunes the list that UpdateList then renders.
        /// </summary>
        private void ShowTab(bool completedTab)
        {
            // The scroll position resets only on a real tab switch, so refreshing the same tab
            // keeps the player's place.
            if (_completedTabShown != completedTab && _draggablePanel != null)
            {
                _draggablePanel.ResetPosition();
                _currOffset = 0;
            }

            _completedTabShown = completedTab;
            if (CurrentTabBlackout != null)
                CurrentTabBlackout.gameObject.SetActive(completedTab);
            if (ArchievedTabBlackout != null)
                ArchievedTabBlackout.gameObject.SetActive(!completedTab);

            if (DynamicContentPanel != null)
            {
                DynamicContentPanel.Reset();
            }

            // This must run before UpdateCounts, which prunes this list in place.
            _viewedQuestList = GetQuestsToShow();
            SendViewForNotLocalizedQuests();
            UpdateCounts();
            UpdateList();

            // Refreshes the combobox count texts after the counts may have changed.
            UpdateStatusFilter(false);
        }

        private void UpdateList()
        {
            if (_questViews == null)
            {
                _questViews = new List<QuestView>();
            }


            // With a dynamic content panel assigned, rows are not recycled here; all existing
            // views are destroyed and the list is emptied.
            if (DynamicContentPanel != null)
            {
                for (int i = 0; i < _questViews.Count; i++)
                {
                    Destroy(_questViews[i].gameObject);
                }

                _questViews.Clear();
            }
            else
                AppUtils.UpdateEndlessScrollItems<QuestModel, QuestView>(_viewedQuestList, _questViews, (model, view) =>
                {
                    // Binds a row view to its quest model.
                    view.SetQuest(model);
                }, QuestViewPrefab, _draggablePanel, _grid, ref _currOffset, _pageSize, true, _startScrollHlp,
                    _endScrollHlp);
        }

        /// <summary>
        /// Called every frame with the same list, views, prefab and offset that UpdateList uses.
        /// </summary>
        void Update()
        {
            AppUtils.UpdateEndlessScroll<QuestModel, QuestView>(_viewedQuestList, _questViews, (model, view) =>
            {
                view.SetQuest(model);
            }, QuestViewPrefab, _draggablePanel, _grid, ref _currOffset, _pageSize, true, false);
        }

        private void OnPageChanged(int shownPage)
        {
            // Negative page numbers are clamped to 0.
            _shownPage = Mathf.Max(0, shownPage);
            UpdateList();
        }

        /// <summary>
        /// Advisor filter: hidden quests never pass. A visible quest passes when the list contains
        /// ALL or the quest's own advisor, so an empty list rejects every quest.
        /// </summary>
        private bool QuestFilter(QuestModel quest, List<Advisors> advisorsEnabled)
        {
            if (!quest.Visible)
                return false;
            if (advisorsEnabled.Contains(Advisors.ALL) || advisorsEnabled.Contains(quest.ViewConfig.Advisor))
                return true;
            
            return false;
        }

        /// <summary>
        /// Tab filter: a visible quest passes when its Id appears in ArchievedQuests exactly when
        /// completedTabShown is true.
        /// </summary>
        private bool QuestFilter(QuestModel quest, bool completedTabShown)
        {
            if (!quest.Visible)
                return false;
            var contains = false;
            foreach (var q in QuestsModel.Instance.ArchievedQuests)
            {
                if (q.Id == quest.Id)
                {
                    contains = true;
                    break;
                }
            }
            // Example: with the current tab shown (false), a quest found in ArchievedQuests gives
            // contains = true, so it is rejected.
            if (contains != completedTabShown)
                return false;
            return true;
        }

        private List<QuestModel> GetQuestsToShow()
        {
            // Collects the advisors that the events view reports as enabled, then filters the
            // shown tab's source list with them.
            var advisorsEnabled = new List<Advisors>();
            foreach (Advisors advisor in Enum.GetValues(typeof(Advisors)))
                if (EventsQuestsView.Instance.GetAdvisorEnabled(advisor))
                    advisorsEnabled.Add(advisor);
                
            var result = new List<QuestModel>();
            var questsToFilter = _completedTabShown ? QuestsModel.Instance.ArchievedQuests : QuestsModel.Instance.ActiveQuests;
            foreach (var quest in questsToFilter)
            {
                if (QuestFilter(quest, advisorsEnabled))
                    result.Add(quest);
            }

            // Negating CompareTo sorts by StartTime descending, newest first.
            result.Sort((p1, p2) => -1 * p1.StartTime.CompareTo(p2.StartTime));
            return result;
        }

        /// <summary>
        /// Queues a viewed request for each active quest that is hidden, not yet viewed and not an
        /// offer. ShowTab calls this on every rebuild.
        /// </summary>
        public void SendViewForNotLocalizedQuests()
        {
            foreach (QuestModel q in QuestsModel.Instance.ActiveQuests)
            {
                if (!q.Visible && !q.Viewed && !q.IsOffer)
                {
                    QuestsController.Instance.EnqueueQuestViewedRequest(q.Id);
                }
            }
        }

        /// <summary>
        /// Returns the first row whose UniqueQuestName equals the name, or null. Only rows
        /// currently held in _questViews are searched.
        /// </summary>
        public QuestView ContainsQuestName(string requestedName)
        {
            foreach (var q in _questViews)
            {
                if (q.UniqueQuestName == requestedName)
                {
                    return q;
                }
            }

            return null;
        }

        public void OnQuestToggleClicked(QuestView questView)
        {
            // Checking a row records its quest. Unchecking clears the record only when it is the
            // same quest by Id, so unchecking an older row does not drop a newer one.
            if (questView.UiToggle.mChecked)
            {
                _openedQuest = questView.Quest;
            }
            else
            {
                if (_openedQuest != null && questView.Quest != null && _openedQuest.Id == questView.Quest.Id)
                {
                    _openedQuest = null;
                }
            }
        }
    }
}
