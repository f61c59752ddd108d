/*
 * Runs the popup that lists events and quests, with a filter by advisor that is either a set of
 * per-advisor checkboxes or a single combobox, depending on whether the combobox is assigned. The
 * static Show methods open the popup through PopUpController and call Init, which resets the
 * filter, picks a tab and returns to the lists. The static Instance points at the view while it is
 * enabled. Filter state lives in _advisorsChecked: OnEnable sets every flag to on, and otherwise
 * only ChangeFilter changes it, raising OnAdvisorFilterChanged for outside listeners. Detail views
 * are reached through a ContentSlider with sliding panels or, when none is assigned, through tab
 * button indices.
 */
using System;
using System.Collections.Generic;
using AstroLords.UI.Events;
using UnityEngine;
using AstroLords.Domain.Events;
using AstroLords.Services;
using AstroLords.News;

namespace AstroLords.Quests
{
    public class EventsQuestsView : MonoBehaviour
    {
	    #region Slide panels propoerties
	    /// <summary>
	    /// Panel indices passed to the content slider; OnBackPressed compares ShownInd against
	    /// TextDetailsSlidingPanel to decide where back leads.
	    /// </summary>
	    private const int ListsSlidingPanel = 0;
	    private const int QuestDetailsSlidingPanel = 1;
	    private const int EventDetailsSlidingPanel = 2;
	    private const int TextDetailsSlidingPanel = 3;

		public UILabel AllFilterCountLabel;
		public UILabel MainFilterCountLabel;
		public UILabel SpyFilterCountLabel;
		public UILabel ExplorerFilterCountLabel;
		public UILabel ScientistFilterCountLabel;
		public UILabel BuilderFilterCountLabel;
		public UILabel MilitaristFilterCountLabel;
		public UILabel DiplomatFilterCountLabel;
		public UILabel ProducerFilterCountLabel;
		private List<UILabel> filterCountLabels;
		public UILabel TotalCountLabel;
		public UILabel TotalEventsCountLabel;
		public UICheckbox AllFilterCheckbox;
		public UICheckbox MainFilterCheckbox;
		public UICheckbox SpyFilterCheckbox;
		public UICheckbox ExplorerFilterCheckbox;
		public UICheckbox ScientistFilterCheckbox;
		public UICheckbox BuilderFilterCheckbox;
		public UICheckbox MilitaristFilterCheckbox;
		public UICheckbox DiplomatFilterCheckbox;
		public UICheckbox ProducerFilterCheckbox;
        [SerializeField]
        private PopupListWithIcons _advisorFilterCombobox;
        public GameObject _showNewsButton;
	    private List<UICheckbox> filterCheckboxes;
	    public UISprite EventsTabHighlight;
	    public UISprite QuestsTabHighlight;
	    public GameObject EventsTab;
	    public QuestsTabView QuestsTab;


        [SerializeField]
        private bool allowMultiFilterCheck = true;
		/// <summary>
		/// One flag per advisor, indexed by the advisor's integer value; Awake sizes it to 9, so
		/// every Advisors value used with it must be below 9.
		/// </summary>
		private bool[] _advisorsChecked;
	    /// <summary>
	    /// True while the events tab is showing and false for quests; InitContentSlider and
	    /// OnBackPressed use it to return to the right list.
	    /// </summary>
	    private bool _eventsTabActive;
        /// <summary>
        /// Re-entrancy guard held for the whole of ChangeFilter, so checkbox states it sets, and
        /// any handlers those set off, cannot start a second filter change before it finishes.
        /// </summary>
        private bool _lock;

        [SerializeField]
        private ContentSlider _contentSlider;
        [SerializeField]
	    private GameObject _backButton;
	    [SerializeField]
	    private TabButtonsView _tabButtons;
	    [SerializeField]
	    private QuestView _questDetails;
	    [SerializeField]
	    private EventSlotObserverBuilder _eventDetails;
	    [SerializeField]
	    private UILabel _textDetails;
        [SerializeField]
        private UIDraggablePanel _textDetailsDraggable;
        #endregion

        /// <summary>
        /// Event and quest that led to the text-details panel, kept so OnBackPressed can return
        /// there; a non-null _parentQuest takes precedence.
        /// </summary>
        private BaseEventItemData _parentEvent;
        private QuestModel _parentQuest;
	
        /// <summary>
        /// Set in OnEnable and by Show, cleared in OnDisable; the static Show methods dereference
        /// it right after opening the popup.
        /// </summary>
        public static EventsQuestsView Instance { get; private set; }

        public static event Action OnEventsQuestsViewOpened;
        public static event Action OnEventsQuestsViewClosed;
	    public static event Action<Advisors> OnAdvisorFilterChanged;

        private void Awake()
		{
			transform.transform.localScale = Vector3.one;

            _advisorsChecked = new bool[9];

			if (_advisorFilterCombobox != null)
			{
                var spriteNames = new List<string>();
                var itemTitles = new List<string>();

                // SelectedAdvisor casts the combobox index straight back to Advisors, so the item
                // order built here (Enum.GetValues order, ascending by value) must match the enum
                // values position for position.
                foreach (Advisors advisorEnum in Enum.GetValues(typeof(Advisors)))
				{
					spriteNames.Add(AtlasManager.GetAdvisorPicName(advisorEnum));
                    itemTitles.Add(GetLocalizedAdvisor(advisorEnum));
				}
                _advisorFilterCombobox.SetItems(spriteNames, null, itemTitles, null, 0);
			}
        }

        private void OnEnable()
        {
            Instance = this;
			// Each time the view is enabled, every advisor flag and checkbox is reset to on, so a
			// reopened popup starts with nothing filtered out.
			foreach(Advisors advisor in Enum.GetValues( typeof(Advisors)))
			{
				UILabel tmp;
				UICheckbox checkbox;
				GetUIForAdvisor(advisor, out tmp, out checkbox);
				if(checkbox != null)
                {
					checkbox.isChecked = true;
                }
				_advisorsChecked[(int)advisor] = true;
			}
        }

        private void OnDisable()
        {
            Instance = null;
        }

        public void OnAllFilterCheckedChanged()
        {
            ChangeFilter(Advisors.ALL, AllFilterCheckbox.isChecked);
        }

        public void OnMainFilterCheckedChanged()
        {
            ChangeFilter(Advisors.MAIN, MainFilterCheckbox.isChecked);
        }

        public void OnSpyFilterCheckedChanged()
        {
            ChangeFilter(Advisors.SPY, SpyFilterCheckbox.isChecked);
        }

        public void OnExplorerFilterCheckedChanged()
        {
            ChangeFilter(Advisors.EXPLORER, ExplorerFilterCheckbox.isChecked);
        }

        public void OnScientistFilterCheckedChanged()
        {
            ChangeFilter(Advisors.SCIENTIST, ScientistFilterCheckbox.isChecked);
        }

        public void OnBuilderFilterCheckedChanged()
        {
            ChangeFilter(Advisors.BUILDER, BuilderFilterCheckbox.isChecked);
        }

        public void OnMilitaristFilterCheckedChanged()
        {
            ChangeFilter(Advisors.MILITARIST, MilitaristFilterCheckbox.isChecked);
        }

        public void OnDiplomatFilterCheckedChanged()
        {
            ChangeFilter(Advisors.DIPLOMAT, DiplomatFilterCheckbox.isChecked);
        }

        public void OnProducerFilterCheckedChanged()
        {
            ChangeFilter(Advisors.PRODUCER, ProducerFilterCheckbox.isChecked);
        }

        /// <summary>
        /// The combobox picks one advisor at a time, which ChangeFilter records as checked; in
        /// multi-check mode the selected advisor is then also announced here, unless a filter
        /// change is still running.
        /// </summary>
        public void OnFilterComboboxChanged()
        {
            ChangeFilter(SelectedAdvisor, true);
            if (allowMultiFilterCheck && !_lock && OnAdvisorFilterChanged != null)
            {
                OnAdvisorFilterChanged(SelectedAdvisor);
            }
        }

        public Advisors SelectedAdvisor
        {
            get
            {
                // Only meaningful when a combobox is assigned; AdvisorIsChecked and
                // GetAdvisorEnabled check for one before reading it.
                return (Advisors)_advisorFilterCombobox.SelectedInd;
            }
        }

        public void OnEventsTabPressed()
        {
            ShowTab(true);
        }

        public void OnQuestsTabPressed()
        {
            ShowTab(false);
        }

		public void OnShowNewsClick()
		{
			NewsView.Show();
		}

        public void OnClosePressed()
        {
            // Clears the pending notification for the quest loaded in the details panel before the
            // popup closes; the closed event is raised only after Hide.
            if(_questDetails != null && _questDetails.Quest != null)
            {
                QuestNotificationsManager.RemoveQuest(_questDetails.Quest.Id, _questDetails.Quest.Name);
            }
            Hide();

            if (OnEventsQuestsViewClosed != null)
            {
                OnEventsQuestsViewClosed();
            }
        }

        public bool AdvisorIsChecked(Advisors advisor)
		{
            // In combobox mode, ALL selected lets every advisor pass, as the ALL flag does in
            // checkbox mode. For example, with SPY selected, AdvisorIsChecked(SPY) is true and
            // AdvisorIsChecked(MAIN) is false.
            if (_advisorFilterCombobox != null)
            {
                return SelectedAdvisor == advisor || SelectedAdvisor == Advisors.ALL;
            }
            return _advisorsChecked[(int) advisor] || _advisorsChecked[(int)Advisors.ALL];
		}

		public bool EventsTabActive
		{
            get { return _eventsTabActive; }
        }

        /// <summary>
        /// True shows the events tab, false the quests tab. Tab button 2 marks events and 0 marks
        /// quests; buttons 1 and 3 serve quest and event details elsewhere.
        /// </summary>
        public void ShowTab(bool eventsOrQuests)
        {
	        _eventsTabActive = eventsOrQuests;
	        if (EventsTab != null)
	        {
		        EventsTab.SetActive(eventsOrQuests);
	        }
            if (_tabButtons != null)
	        {
				_tabButtons.SetSelected(eventsOrQuests ? 2 : 0);
			}
			EventsTabHighlight.gameObject.SetActive(eventsOrQuests);
			QuestsTabHighlight.gameObject.SetActive(!eventsOrQuests);

			if (!eventsOrQuests)
			{
				QuestsTab.Show();
			}
			else
			{
				QuestsTab.Hide();
			}
        }

		public bool GetAdvisorEnabled(Advisors advisor)
		{
            // Unlike AdvisorIsChecked, ALL gets no special case here: with ALL selected in the
            // combobox, only GetAdvisorEnabled(ALL) is true.
            if (_advisorFilterCombobox != null)
            {
                return (int) advisor == _advisorFilterCombobox.SelectedInd;
            }
            UILabel tmp;
			UICheckbox checkbox;
			GetUIForAdvisor(advisor, out tmp, out checkbox);
            // Checkbox mode reads the live checkbox rather than _advisorsChecked, and an advisor
            // without a checkbox counts as disabled.
            return checkbox != null && checkbox.isChecked;
		}

        private void ChangeFilter(Advisors filter, bool isChecked)
		{
            // A call made while another filter change is running is dropped, not queued.
            if (_lock)
            {
                return;
            }
		    _lock = true;
			UILabel tmp;
			UICheckbox checkbox;
			GetUIForAdvisor(filter, out tmp, out checkbox);
            if (allowMultiFilterCheck)
            {
				// When the flag already has the requested value, nothing changes and no event is
				// raised.
				if(_advisorsChecked[(int)filter] != isChecked) 
                { 
					_advisorsChecked[(int)filter] = isChecked;
					// у нас есть чек-бокс (ALL) предназначенный для выборки всех других
					if (filter == Advisors.ALL)
					{ 
						// Toggling ALL copies ALL's checkbox state onto every checkbox, then sets
						// every flag, ALL included, to isChecked.
						foreach (Advisors advisorEnum in Enum.GetValues(typeof(Advisors)))
						{
							GetUIForAdvisor(advisorEnum, out tmp, out checkbox);
	                        if (checkbox != null)
	                        {
		                        checkbox.isChecked = AllFilterCheckbox.isChecked;
	                        }
						}
						for (int i = 0; i < _advisorsChecked.Length; i++)
						{
							_advisorsChecked[i] = isChecked;
						}
					}
					else
					{
						// если все остальные чек-боксы включены - выбираем чек "ALL" иначе снимаем.
						bool allChecked = true;
					    // ALL ends up checked only if every other advisor flag is on. For example,
					    // unchecking SPY while all are on clears ALL, and checking it again
					    // restores ALL.
					    foreach (Advisors advisorEnum in Enum.GetValues(typeof (Advisors)))
					    {
                            if(advisorEnum == Advisors.ALL)
                            {
                                continue;
                            }
                            if (!_advisorsChecked[(int) advisorEnum])
                            {
					            allChecked = false;
					        }
					    }

					    if (allChecked)
					    {
					        AllFilterCheckbox.isChecked = true;
					    }
					    else
					    {
					        AllFilterCheckbox.isChecked = false;
					    }
					    _advisorsChecked[(int) Advisors.ALL] = allChecked;
					}

					// Listeners receive the advisor that was toggled, not the whole set.
					if (OnAdvisorFilterChanged != null)
					{
						OnAdvisorFilterChanged(filter);
					}
				}
			}
			else
			{
                bool hasChanges = false;
				// при включении одного фильтра, выключаем остальные
				foreach (Advisors advisorEnum in Enum.GetValues(typeof(Advisors)))
				{
					// Only the chosen advisor's flag becomes true, and hasChanges records whether
					// any flag moved, so choosing the same advisor again raises no event.
					// isChecked is ignored in this mode, so unchecking an advisor still selects
					// it.
					if(_advisorsChecked[(int)advisorEnum] != (advisorEnum == filter))
					{
						_advisorsChecked[(int)advisorEnum] = (advisorEnum == filter);
                        hasChanges = true;
					}
				}

                if(hasChanges && OnAdvisorFilterChanged != null)
                {
                    OnAdvisorFilterChanged(filter);
                }

			}
            _lock = false;

		}
		
	    private void GetUIForAdvisor(Advisors advisor, out UILabel countLabel, out UICheckbox checkbox)
		{
			// Maps each advisor to its count label and checkbox; either may be null when
			// unassigned, which callers check for. An unknown value logs an error and returns
			// nulls.
			switch(advisor)
			{
				case Advisors.ALL:
					countLabel = AllFilterCountLabel; checkbox = AllFilterCheckbox; break;
				case Advisors.MAIN:
					countLabel = MainFilterCountLabel; checkbox = MainFilterCheckbox; break;
				case Advisors.SPY:
					countLabel = SpyFilterCountLabel; checkbox = SpyFilterCheckbox; break;
				case Advisors.EXPLORER:
					countLabel = ExplorerFilterCountLabel; checkbox = ExplorerFilterCheckbox; break;
				case Advisors.SCIENTIST:
					countLabel = ScientistFilterCountLabel; checkbox = ScientistFilterCheckbox; break;
				case Advisors.BUILDER:
					countLabel = BuilderFilterCountLabel; checkbox = BuilderFilterCheckbox; break;
				case Advisors.MILITARIST:
					countLabel = MilitaristFilterCountLabel; checkbox = MilitaristFilterCheckbox; break;
				case Advisors.DIPLOMAT:
					countLabel = DiplomatFilterCountLabel; checkbox = DiplomatFilterCheckbox; break;
				case Advisors.PRODUCER:
					countLabel = ProducerFilterCountLabel; checkbox = ProducerFilterCheckbox; break;
				default:
					countLabel = null; checkbox = null;
					Debug.LogError("No count label and checkbox found"); break;
			}
		}

        /// <summary>
        /// counts is read by position in enumeration order, not by advisor value, and needs at
        /// least one entry per advisor.
        /// </summary>
        public void SetCountsForAdvisors(int[] counts)
        {
            UILabel countLabel;
            UICheckbox checkBox;
        	int i = 0;
			foreach(Advisors advisorEnum in EnumUtils.getValues<Advisors>())
			{
                if (_advisorFilterCombobox == null)
                {
                    GetUIForAdvisor(advisorEnum, out countLabel, out checkBox);
                    if (countLabel != null)
                    {
                        countLabel.text = counts[i].ToString();
                    }
                }
                else
                {
                    _advisorFilterCombobox.ChangeText(i, GetLocalizedAdvisor(advisorEnum));
                    // The count is copied for this iteration because the lambda runs later, when i
                    // has already moved on, so reading counts[i] inside it would pick a different
                    // or out-of-range entry.
                    var currCount = counts[i];
                    _advisorFilterCombobox.ChangeSecondaryText(i, () => currCount.ToString());
                }

			    i++;
			}
        }

        private static string GetLocalizedAdvisor(Advisors advisor)
        {
            return AstroLordsLocalization.getFormat("MISSIONS_ADVISORS_{0}_TITLE", advisor);
        }

	    /// <summary>
	    /// True opens the quests tab and false the events tab, because Init passes the negation to
	    /// ShowTab.
	    /// </summary>
	    public static void Show(bool questsOrEvents)
	    {
			Instance = PopUpController.Instance.showPopUp("EventsQuests/EventsQuests").GetComponent<EventsQuestsView>();
		    Instance.Init(questsOrEvents);
	    }

	    /// <summary>
	    /// Opens on the quests tab and jumps to this quest's details without the slide animation;
	    /// with no slider, tab button 1 is selected instead. Started quests also get the accept
	    /// button set on the details view.
	    /// </summary>
	    public static void Show(QuestModel shownQuest)
        {
            Show(true);
            Instance.OnQuestDetailsPressed(shownQuest);
            if (Instance._contentSlider == null)
            {
				Instance._tabButtons.SetSelected(1);
            }
            else
            {
	            Instance._contentSlider.ShowContentInstantly(QuestDetailsSlidingPanel);
            }
	        if (shownQuest.Status == QuestStatus.Started)
	        {
				Instance._questDetails.SetAcceptButton();
	        }
        }

        public static void ShowEvent(string eventId)
        {
            Show(false);
            // Looks the event up by id and converts it to the item data that the details panel
            // builds from.
            var realEvent = BaseService<EventService>.instance.GetEvent(eventId);
            var eventDataModel = EventsController.getEventItemDataByItem(realEvent);
            Instance.OnEventDetailsPressed(eventDataModel);
        }

        private void Init(bool questsOrEvents)
	    {
            if (_advisorFilterCombobox != null)
            {
                _advisorFilterCombobox.SelectedInd = 0;
            }
			// Both highlights are hidden first, and ShowTab then turns on the one for the chosen
			// tab.
			EventsTabHighlight.gameObject.SetActive(false);
			QuestsTabHighlight.gameObject.SetActive(false);
		    // In multi-check mode this changes nothing when ALL is already on, as OnEnable leaves
		    // it; in single-check mode it leaves only ALL set.
		    ChangeFilter(Advisors.ALL, true);
		    ShowTab(!questsOrEvents);
			if (_showNewsButton != null)
			{
				// The news button shows when either news count, asked with true and with false, is
				// non-zero.
				_showNewsButton.SetActive(NewsModel.Instance.NewsCount(true) != 0 || NewsModel.Instance.NewsCount(false) != 0);
			}

			if (OnEventsQuestsViewOpened != null)
			{
				OnEventsQuestsViewOpened();
			}
	        // Listeners are told about each non-ALL advisor that is off after the reset, so they
	        // start from the same filter. In single-check mode, where only ALL is set, this fires
	        // once per other advisor.
	        foreach(Advisors advisorEnum in Enum.GetValues(typeof(Advisors)))
	        {
		        if (_advisorsChecked[(int) advisorEnum] == false && advisorEnum!=Advisors.ALL && OnAdvisorFilterChanged != null)
		        {
			        OnAdvisorFilterChanged(advisorEnum);
		        }
	        }
	        InitContentSlider();
	    }
		
	    public void Hide()
	    {
            if (PopUpController.Instance != null)
            {
                PopUpController.Instance.closePopup();
            }
	    }
		
	    private void InitContentSlider()
	    {
            // The lists are the root panel, so they are shown without animation and back is
            // hidden; with no slider, the button for the active tab is selected again.
            if (_contentSlider != null)
            {
				_contentSlider.ShowContentInstantly(ListsSlidingPanel);
				_backButton.SetActive(false);
            }
            else
            {
				_tabButtons.SetSelected(_eventsTabActive ? 2 : 0);
            }
	    }

	    public void OnQuestDetailsPressed(QuestModel quest)
	    {
		    OnQuestDetailsPressed(quest, true);
	    }

	    /// <summary>
	    /// moveLeft sets the slide direction: true when moving forward from the lists, false when
	    /// OnBackPressed returns from the text panel.
	    /// </summary>
	    private void OnQuestDetailsPressed(QuestModel quest, bool moveLeft)
		{
		    _questDetails.SetQuest(quest);
            if (_contentSlider != null)
            {
				_contentSlider.ShowContent(QuestDetailsSlidingPanel, moveLeft);
				_backButton.SetActive(true);
            }
            else
            {
				_tabButtons.SetSelected(1);
            }
		}

		public void OnEventDetailsPressed(BaseEventItemData eventModel)
		{
			OnEventDetailsPressed(eventModel, true);
		}

        private void OnEventDetailsPressed(BaseEventItemData eventModel, bool moveLeft)
        {
            // Kept so OnBackPressed can rebuild this event's details when leaving the text panel.
            _parentEvent = eventModel;

	        _eventDetails.Build(eventModel, null);

			if (_contentSlider != null)
			{
				_contentSlider.ShowContent(EventDetailsSlidingPanel, moveLeft);
				_backButton.SetActive(true);
			}
			else
			{
			    _tabButtons.SetSelected(3);
			}
		}

		public void OnTextDetailsPressed(string text, QuestModel parentQuest)
		{
            // A null parentQuest marks text opened from an event, so back returns to _parentEvent.
            // A content slider must be assigned, since it is used here without a check.
            _parentQuest = parentQuest;
			_textDetails.text = text;
			_contentSlider.ShowContent(TextDetailsSlidingPanel, true);
			_backButton.SetActive(true);
            if (_textDetailsDraggable != null)
            {
                MonoBehaviourInstance.ExecuteAfterDelay(0.03f, () => _textDetailsDraggable.ResetPosition());
            }
		}

		public void OnBackPressed()
		{
			// With no slider, back always returns to the quests tab.
			if (_contentSlider == null)
			{
				ShowTab(false);
			    return;
			}
			if (_contentSlider.ShownInd == TextDetailsSlidingPanel)
			{
                if(_parentQuest != null)
                {
                    OnQuestDetailsPressed(_parentQuest, false);
                }
                else
                {
                    OnEventDetailsPressed(_parentEvent, false);
                }
			}
			else
            {
				// From any other panel, back re-applies the current tab, slides to the lists and
				// hides itself.
				ShowTab(_eventsTabActive);
				_contentSlider.ShowContent(ListsSlidingPanel, false);
            	_backButton.SetActive(false);
			}
		}
    }
}
