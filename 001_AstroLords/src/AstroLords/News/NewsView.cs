/*
 * Runs the news popup, whose two tabs share one list area and one detail area. _newsOrEventsShown
 * set to true selects NewsModel's news list; false selects its other list, whose count also labels
 * the events tab. Show opens the popup and calls Init, which picks the starting tab, fills the
 * list and shows the details of the item at _selectedInd. Changing the selection redraws the
 * details and the item states, marks the item viewed through NewsController, and sets up the
 * replay and counter-attack buttons. On the events tab, the item list is built from EventService's
 * incoming robbery events, newest first, while the details still come from NewsModel.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Events;
using AstroLords.Services;
using Battle;
using UnityEngine;

namespace AstroLords.News
{
	public class NewsView: MonoBehaviour
	{
		[SerializeField] private UICheckbox            _eventsTabCheckbox;
		[SerializeField] private UICheckbox            _newsTabCheckbox;
		[SerializeField] private UILabel               _newsCount;
		[SerializeField] private UILabel               _eventsCount;
		[SerializeField] private GameObject            _newsPanel;
		[SerializeField] private GameObject            _eventsPanel;
		[SerializeField] private NewsItemView          _itemViewPrefab;
		[SerializeField] private UIGrid                _newsItemsTable;
		[SerializeField] private UIDraggablePanel      _draggablePanel;
		[SerializeField] private UIScrollBar           _itemsScroll;
		[SerializeField] private GameObject            _emptyNewsListParent;
		

		[SerializeField] private EventItemView    _eventItemViewPrefab;
		[SerializeField] private UIGrid           _eventsItemsTable;
		[SerializeField] private UIDraggablePanel _eventsDraggablePanel;
		[SerializeField] private float            _scrollAmount = 0.25f;
		
		[SerializeField] private UILabel               _title;
		[SerializeField] private GameObject            _layout1Parent;
		[SerializeField] private UILabel               _textLayout1;
		[SerializeField] private ConfigurableSpriteView _iconInText;
		[SerializeField] private ConfigurableSpriteView _iconBigView;
		
		[SerializeField] private AvatarView _profileLayout1;
		[SerializeField] private UISprite _icoBorderLayout1;

		
		[SerializeField] private GameObject _layout2Parent;
		[SerializeField] private UILabel    _textLayout2;

		
		[SerializeField] private GameObject _replayParent;
		[SerializeField] private GameObject _replaysParent;

		[SerializeField] private GameObject _counterAttackParent;
		[SerializeField] private GameObject _counterAttackDisabledTip;

		[SerializeField] private WaitingArrowWithBlackout _watchReplayWaiting;
		/// <summary>
		/// True shows the news tab and false the events tab; NewsModel calls take it as their list
		/// selector.
		/// </summary>
		private bool _newsOrEventsShown = true;
		private List<NewsItemView> _itemViews            = new List<NewsItemView>();
		private List<EventItemView> _shownEvents = new List<EventItemView>();
		/// <summary>
		/// Rebuilt on each refresh of the events tab.
		/// </summary>
		private List<BaseEventInfo>   _eventsToShow       = new List<BaseEventInfo>();
		private Vector3 centeredBottonPos = new Vector3(295f, 38f, 0f);
		private Vector3 leftBottonPos = new Vector3(163f, 38f, 0f);

		public static NewsView Instance { get; private set; } 

		public static void Show()
		{
			// Runs once popups are initialized. Instance is taken from the popup's component
			// before Init uses it.
			GameController.Instance.WaitForPopupsInitedAndCall(() =>
			{
				Instance = PopUpController.Instance.showPopUp("NewsPopup").GetComponent<NewsView>();
				Instance.Init();
			});
		}

		private void InitIllustration()
		{
		}

		private void DestroyIllustration()
		{
		}

		#region Init
		private void Init()
		{
			// The first drawing of the popup happens here, once the starting tab is known.
			_newsOrEventsShown = GetInitiallyShownTab();
			UpdateView();
		}

		/// <summary>
		/// Starts on news when the events list is empty, and on events when the news list is empty.
		/// Otherwise it starts on news if any news item is unviewed, else on events if any event
		/// item is unviewed, else on news. For example, 3 viewed news items and 2 events with one
		/// unviewed give false, the events tab.
		/// </summary>
		private bool GetInitiallyShownTab()
		{
			if (NewsModel.Instance.NewsCount(false) == 0)
			{
				return true;
			}
			if (NewsModel.Instance.NewsCount(true) == 0)
			{
				return false;
			}
			for (int i = 0; i < NewsModel.Instance.NewsCount(true); i++)
			{
				if (!NewsModel.Instance.GetNews(i, true).Viewed)
				{
					return true;
				}
			}
			for (int i = 0; i < NewsModel.Instance.NewsCount(false); i++)
			{
				if (!NewsModel.Instance.GetNews(i, false).Viewed)
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Unity




		private void OnEnable()
		{
			// Instance points to the enabled popup; OnDisable clears it again.
			Instance = this;
			InitIllustration();
			InitItemsList();
		}

		private void OnDisable()
		{
			DestroyIllustration();
			Instance = null;
		}
		#endregion

		#region ClickHandlers
		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}
		#endregion

		#region UI
		private void UpdateView()
		{
			UpdateTabs();
			if (_newsOrEventsShown)
			{
				UpdateNewsItemsList();
			}
			else
			{
				UpdateEventItemsList();
			}
			UpdateCurrNewsItem();
		}

		#region Tabs

		public void OnEventsTabPressed(bool isChecked)
		{
			// Checkbox callbacks also fire when a box is unchecked; only the newly checked tab
			// acts.
			if (!isChecked)
			{
				return;
			}
			OnTabPrewssed(false);
		}

		public void OnNewsTabPressed(bool isChecked)
		{
			if (!isChecked)
			{
				return;
			}
			OnTabPrewssed(true);
		}

		/// <summary>
		/// Index into the current tab's list. It is reset to 0 on a tab change, and
		/// UpdateCurrNewsItem handles values past the end.
		/// </summary>
		private int _selectedInd = 0;

		private void OnTabPrewssed(bool newsOrEvents)
		{
			// Pressing the tab already shown does nothing, so the selection is kept.
			if (_newsOrEventsShown == newsOrEvents)
			{
				return;
			}
			_selectedInd = 0;
			_newsOrEventsShown = newsOrEvents;
			UpdateView();
		}
		
		private void UpdateTabs()
		{
			_eventsTabCheckbox.isChecked = !_newsOrEventsShown;
			_newsTabCheckbox.isChecked = _newsOrEventsShown;
			
			// Both counts are shown, whichever tab is active.
			_newsCount.text = NewsModel.Instance.NewsCount(true).ToString();
			_eventsCount.text = NewsModel.Instance.NewsCount(false).ToString();

			if (_newsPanel != null)
			{
				_newsPanel.SetActive(_newsOrEventsShown);
			}

			if (_eventsPanel != null)
			{
				_eventsPanel.SetActive(!_newsOrEventsShown);
			}
		}
		#endregion

		#region Items list

		private void InitItemsList()
		{
			// The prefabs are hidden so that only the copies spawned from them appear in the
			// grids.
			_itemViewPrefab.gameObject.SetActive(false);
			_eventItemViewPrefab.gameObject.SetActive(false);
		}
		
		private void UpdateNewsItemsList()
		{
			_draggablePanel.ResetPosition();
			int newsCount = NewsModel.Instance.NewsCount(_newsOrEventsShown);
			
			// With an empty list, the big icon shows the placeholder picture of the current tab.
			if (newsCount == 0)
			{
				_iconBigView
					.Show(
						!_newsOrEventsShown ? 
							new ConfigurableSprite("news_events","MissionsAtlas", string.Empty)
							: new ConfigurableSprite("news_galaxy" , "MissionsAtlas", string.Empty)
						);
			}
			
			// Grows or shrinks _itemViews to newsCount copies of the prefab under the table; each
			// view is then given its item, whether it is selected and whether it has been viewed.
			AppUtils.AdjustViewsCount(_itemViews, _newsItemsTable.gameObject, _itemViewPrefab, newsCount, false, 0);
			for (int i = 0; i < newsCount; i++)
			{
				_itemViews[i].UpdateView(NewsModel.Instance.GetNews(i, _newsOrEventsShown), _selectedInd == i, NewsModel.Instance.GetNews(i, _newsOrEventsShown).Viewed);
			}
			_newsItemsTable.Reposition();
			_draggablePanel.ResetPosition();
			
			// The empty-list notice depends only on the news list count, whichever tab is shown.
			if (_emptyNewsListParent != null)
			{
				_emptyNewsListParent.SetActive(NewsModel.Instance.NewsCount(true) == 0);
			}
		}

		private void UpdateItemsState()
		{
			int newsCount = NewsModel.Instance.NewsCount(_newsOrEventsShown);
			for (int i = 0; i < newsCount; i++)
			{
				NewsItemModel model = NewsModel.Instance.GetNews(i, _newsOrEventsShown);
				// Indexes with no view or no model are skipped, so indexes past _itemViews are
				// never touched.
				if(_itemViews.Count > i && model != null)
				{
					_itemViews[i].SetState(_selectedInd == i, model != null &&  model.Viewed);
				}
			}
		}
		
		public void OnItemPressed(NewsItemView selectedView)
		{
			// The selection follows the pressed view's position in _itemViews.
			_selectedInd = _itemViews.IndexOf(selectedView);
			OnSelectedItemChanged();
		}

		public void SelectPrevNewsItem()
		{
			// The index stops at 0, but the scrollbar still moves by _scrollAmount and the details
			// are refreshed.
			if (_selectedInd > 0)
			{
				_selectedInd--;
			}
			if (_itemsScroll != null)
			{
				_itemsScroll.scrollValue -= _scrollAmount;
			}
			OnSelectedItemChanged();
		}

		public void SelectNextNewsItem()
		{
			// Bounded by the number of item views, not by the model count.
			if (_selectedInd < _itemViews.Count - 1)
			{
				_selectedInd++;
			}
			if (_itemsScroll != null)
			{
				_itemsScroll.scrollValue += _scrollAmount;
			}
			OnSelectedItemChanged();
		}

		private void OnSelectedItemChanged()
		{
			UpdateCurrNewsItem();
			UpdateItemsState();
		}
		
		private void UpdateEventItemsList()
		{
			_eventsDraggablePanel.ResetPosition();
			_eventsToShow.Clear();
			// Collects only IncomingRobberyEventInfo entries from all of EventService's events.
			for (int i = EventService.instance.Events.Count - 1; i >= 0; i--)
			{
				IncomingRobberyEventInfo robberyEvent = EventService.instance.Events[i] as IncomingRobberyEventInfo;
				if(robberyEvent == null)
					continue;
				_eventsToShow.Add(robberyEvent);
			}
			// Comparing event2 with event1 reverses the order, so times 5, 9, 7 become 9, 7, 5 and
			// the latest event comes first.
			_eventsToShow.Sort((event1, event2) => event2.time.CompareTo(event1.time));
			int eventsCount = _eventsToShow.Count;
			// Fits _shownEvents to the number of robbery events, then gives each view its event.
			AppUtils.AdjustViewsCount(_shownEvents, _eventsItemsTable.gameObject, _eventItemViewPrefab, eventsCount, true, 0);
			for (int i = 0; i < eventsCount; i++)
			{
				_shownEvents[i].UpdateView(_eventsToShow[i]);
			}
			_eventsItemsTable.Reposition();
			_eventsDraggablePanel.ResetPosition();
		}
		#endregion
		#region Item Details

		private void UpdateCurrNewsItem()
		{
			// An out-of-range selection, such as index 0 in an empty list, hides every detail
			// section and clears the title.
			if (_selectedInd >= NewsModel.Instance.NewsCount(_newsOrEventsShown))
			{
				if (_layout1Parent != null)
				{
					_layout1Parent.SetActive(false);
				}
				_layout2Parent.SetActive(false);
				_replayParent.SetActive(false);
				_replaysParent.SetActive(false);
				_title.text = string.Empty;
				_counterAttackParent.SetActive(false);
				_counterAttackDisabledTip.SetActive(false);
				return;
			}
			
			
			NewsItemModel selectedNewsModel = NewsModel.Instance.GetNews(_selectedInd, _newsOrEventsShown);
			_title.text = selectedNewsModel.Title;
			
			
			// One replay shows the single-replay button, more than one shows the list button, and
			// none hides both.
			if (selectedNewsModel.ReplayIds == null || selectedNewsModel.ReplayIds.Count == 0)
			{
				_replayParent.SetActive(false);
				_replaysParent.SetActive(false);
			}
			else
			{
				_replayParent.SetActive(selectedNewsModel.ReplayIds.Count == 1);
				_replaysParent.SetActive(selectedNewsModel.ReplayIds.Count > 1);
			}
			
			// A counter-attack is offered only on the events tab, and only when the item's profile
			// user has destination bases available.
			bool counterAttackAvailable = !_newsOrEventsShown;

			if (counterAttackAvailable)
			{
				counterAttackAvailable = ShouldShowCounterAttack(selectedNewsModel.ProfileUsername);
			}
			
			_counterAttackParent.SetActive(counterAttackAvailable);
			// The disabled tip appears on the events tab when no attack is possible; on the news
			// tab both stay hidden.
			_counterAttackDisabledTip.SetActive(!counterAttackAvailable && !_newsOrEventsShown);
			
			if (selectedNewsModel.IconBig != null)
			{
				_iconBigView.Show(selectedNewsModel.IconBig);
			}
			else
			{
				_iconBigView.Clear();
			}
			
			// Layout 2 is plain text. It is used when there is no layout-1 object, or when the
			// item has neither an in-text icon nor a profile username. Layout 1 adds the icon or,
			// if there is a username, the user's avatar instead.
			if (_layout1Parent == null || (selectedNewsModel.IconInText == null && string.IsNullOrEmpty(selectedNewsModel.ProfileUsername)))
			{
				if (_layout1Parent != null)
				{
					_layout1Parent.SetActive(false);
				}
				_layout2Parent.SetActive(true);
				_textLayout2.text = selectedNewsModel.Text;
				// The text's parent in layout 2, or its grandparent in layout 1, may hold a
				// draggable panel; it is reset so the new text starts unscrolled.
				Transform panel = _textLayout2.transform.parent;
				if (panel.GetComponent<UIDraggablePanel>() != null)
				{
					panel.GetComponent<UIDraggablePanel>().ResetPosition();
				}
				
			}
			else
			{
				_layout1Parent.SetActive(true);
				_layout2Parent.SetActive(false);
				
				Transform panel = _textLayout1.transform.parent.parent;
				if (panel.GetComponent<UIDraggablePanel>() != null)
				{
					panel.GetComponent<UIDraggablePanel>().ResetPosition();
				}
				_textLayout1.text = selectedNewsModel.Text;
				
				if (string.IsNullOrEmpty(selectedNewsModel.ProfileUsername))
				{
					_iconInText.Show(selectedNewsModel.IconInText);
					_profileLayout1.gameObject.SetActive(false);
					_iconInText.gameObject.SetActive(true);
				}
				else
				{
					_profileLayout1.gameObject.SetActive(true);
					_profileLayout1.SetUser(selectedNewsModel.ProfileUsername);
					_iconInText.gameObject.SetActive(false);
				}
				
				
			}
			
			
			// Unviewed items are marked as viewed through NewsController, which gets
			// UpdateItemsState as its callback to redraw the item states.
			if (!selectedNewsModel.Viewed)
			{
				NewsController.SetNewsItemViewed(selectedNewsModel.Id, UpdateItemsState);
			}
		}

		public void OnWatchReplayClick()
		{
			// Uses the same selection that UpdateCurrNewsItem shows.
			NewsItemModel selectedNewsModel = NewsModel.Instance.GetNews(_selectedInd, _newsOrEventsShown);
			if (selectedNewsModel.ReplayIds == null)
			{
				return;
			}
			if (selectedNewsModel.ReplayIds.Count == 1)
			{
				
				_watchReplayWaiting.ShowWaiting();
				string replay = null;
				string decoration = null;
				// With exactly one replay, these loops leave replay and decoration set to the last
				// entries of their lists.
				foreach (var item in selectedNewsModel.ReplayIds)
				{
					replay = item;
				}

				foreach (var item in selectedNewsModel.ReplayDecorations)
				{
					decoration = item;
				}
				
				// The waiting overlay stays until the replay request's callback runs, whether or
				// not the request succeeded.
				BattleRepeatController.Instance.PlayBattleRepeatRequest(replay, decoration, delegate(bool success)
				{
					_watchReplayWaiting.Hide();
				});
			}
			else
			{
				List<RepeatInfo> replayInfos = new List<RepeatInfo>();
				// Pairs each replay id with the name at the same index in ReplayNames, then lets
				// ReplaysView offer the choice.
				for (int i = 0; i < selectedNewsModel.ReplayIds.Count; i++)
				{
					RepeatInfo repeatInfo = new RepeatInfo(selectedNewsModel.ReplayIds[i],
						selectedNewsModel.ReplayNames[i]);
					replayInfos.Add(repeatInfo);
				}
				ReplaysView.Show(replayInfos);
			}
		}

		public void OnCounterAttackClick()
		{
			var selectedNewsModel = NewsModel.Instance.GetNews(_selectedInd, _newsOrEventsShown);
			ShowCounterAttack(selectedNewsModel.ProfileUsername);
		}
		
		/// <summary>
		/// Opens the attack mission popup if the player has at least one available destination
		/// base; otherwise shows the disabled-counter-attack alert.
		/// </summary>
		public static void ShowCounterAttack(string playerName)
		{
			PlayerType playerType = DiplomacyService.GetPlayerTypeFromName(playerName);
			MissionAttackPopUpInfo missionAttackPopUpInfo = new MissionAttackPopUpInfo(playerName, playerType);
			List<BaseInfo> destinations = DiplomacyService.instance.getAvailableDestinationBases(playerName, playerType);
			if (destinations != null && destinations.Count > 0)
			{
				SendMissionWithCaptainsPopup.Show(missionAttackPopUpInfo);
			}
			else
			{
				PopUpController.Instance.showAlertWithMessageKey("COUNTER_ATTACK_DISABLED_TIP");
			}
		}

		/// <summary>
		/// Runs the same destination check as ShowCounterAttack without opening anything; the
		/// details area uses it to choose between the button and the tip.
		/// </summary>
		public static bool ShouldShowCounterAttack(string username)
		{
			PlayerType playerType = DiplomacyService.GetPlayerTypeFromName(username);
			List<BaseInfo> destinations = DiplomacyService.instance.getAvailableDestinationBases(username, playerType);
			return destinations != null && destinations.Count > 0;
		}
		
		public static void OnDetailsPressed()
		{
		}
		#endregion
		#endregion
	}
}
