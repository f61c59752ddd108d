/*
 * Shows the game's player rating as a popup with pages of rows that can be filtered, sorted by a
 * stat tab or column, searched by name and paged. Every user action builds a new RatingPageState
 * and hands it to StartShowingPage, which records it as the requested state and asks
 * RatingController for that page. When RatingController raises OnRatingPageReceived, only the page
 * whose state equals the last request is shown. Showing a page updates the checkboxes, tabs, sort
 * arrows, page labels and the pooled rows, and saves the state to settings so the next open
 * restores it. Subscribe runs when the popup opens and Unsubscribe runs when this popup closes, so
 * callbacks stop reaching a closed view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.UI.InternalMail;

namespace AstroLords.UI.Rating
{
	public class RatingView : MonoBehaviour
	{
			public enum TabEnum
			{
				AliensDestroyed,
				Generals,
				Overall,
				Robberies,
				Victories
			}
						
			/// <summary>
			/// Number of rows per page; it sets how many row views InitRows creates, the size of
			/// each page request, and the step from page index to offset.
			/// </summary>
			[SerializeField] private int _pageSize = 14;

			/// <summary>
			/// Number of server ticks the pagination slider must stay still before its page is
			/// requested; UpdatePagination compares it against AppGlobalVariables.ServerTick.
			/// </summary>
			private const long SliderReactionDelay = 300;
			/// <summary>
			/// Tick of the last slider move; long.MaxValue means no move is pending, so the delay
			/// check in UpdatePagination can never pass.
			/// </summary>
			private long _prevSliderChangeTime = long.MaxValue;

			public int PageSize
			{
				get { return _pageSize; }
			}
		
			public string overallTitleKey;
			public string generalsTitleKey;
			public string victoriesTitleKey;
			public string robberiesTitleKey;
			public string aliensDestroyedTitleKey;
			public string searchKey;
			public UILabel overallRatingUpdatingDescription;
			public UILabel generalsRatingUpdatingDescription;
			public UILabel victoriesRatingUpdatingDescription;
			public UILabel robberiesRatingUpdatingDescription;
			public UILabel aliensDestroyedRatingUpdatingDescription;
			public RatingRecordView _ratingRowPrefab;
			public UIGrid RowsGrid;

			public UICheckbox FilterAllCheckbox;
			public UICheckbox FilterAlliesCheckbox;
            public UICheckbox FilterEnemiesCheckbox;
            public UICheckbox FilterMeCheckbox;
            public UICheckbox FilterClanCheckbox;
            public UICheckbox FilterFractionCheckbox;
            public UICheckbox FilterEFTitleCheckbox;
			[SerializeField]
			private PopupListWithIcons _filterSelection;
			/// <summary>
			/// Filters in the same order as the filter combobox entries, so the combobox's
			/// SelectedInd indexes straight into this list.
			/// </summary>
			private List<RatingFilter> _filterSelectionItems;

			public UISprite AliensDestroyedTabBackground ;
		    public UISprite GeneralsTabBackground;
		    public UISprite OverallTabBackground;
		    public UISprite RobberiesTabBackground;
		    public UISprite VictoriesTabBackground;
			[SerializeField]
			private PopupListWithIcons _tabSelection;
			/// <summary>
			/// Sort columns in the same order as the tab combobox entries; ShowRatingPageState maps
			/// a column back to an index with IndexOf.
			/// </summary>
			private List<RatingField> _tabSelectionItems;
			/// <summary>
			/// True only while ShowRatingPageState sets the tab combobox from code; the combobox
			/// handlers return early then, so showing a page does not start a new request.
			/// </summary>
			private bool _programmaticalChangesEnabled;

			public UILabel TabRowCaptionLabel;
			/// <summary>
			/// Sprite names for tab backgrounds, assigned in InitInstance before any tab is drawn.
			/// </summary>
			private string spriteNameTabUnselected;
			private string spriteNameTabSelected;

			public UILabel PagesCountLabel;
			public UILabel ShownPageLabel;
			public UIInput ShownPageInput;
			public UILabel SearchInputLabel;
			[SerializeField]
			private PaginationView _pagination;

            /// <summary>
            /// Zero-based index of the shown page; the page label shows it plus one.
            /// </summary>
            private int shownPageInd;
            /// <summary>
            /// State of the page currently on screen; it stays null until the first page arrives,
            /// and most change handlers do nothing until then.
            /// </summary>
            private RatingPageState _shownState;
			/// <summary>
			/// Static, so the chosen tab carries over to the next time the popup opens when no
			/// saved tab is loaded.
			/// </summary>
			private static TabEnum _shownTab;
			private RatingPage _shownPage;

			/// <summary>
			/// State of the latest request; OnPageLoaded compares each arriving page against it to
			/// drop older answers.
			/// </summary>
			private RatingPageState _requestedState;
			/// <summary>
			/// Static copy of the last shown page that outlives this view instance.
			/// </summary>
			private static RatingPage _lastShownPage;
			
			public UISprite NameSortAscendingView;
            public UISprite NameSortDescendingView;
            public UISprite TabColumnSortAscendingView;
            public UISprite TabColumnSortDescendingView;
            public UISprite ClanSortAscendingView;
            public UISprite ClanSortDescendingView;
            public UISprite TitleSortAscendingView;
            public UISprite TitleSortDescendingView;
            public UISprite CoordinatesSortAscendingView;
            public UISprite CoordinatesSortDescendingView;
						
			private List<RatingRecordView> _ratingRows;
			/// <summary>
			/// Maps each avatar URL to every texture waiting on it, so rows sharing one URL are all
			/// filled by a single download callback.
			/// </summary>
			private Dictionary<string, List<UITexture>> _avatarRequests;

		    /// <summary>
		    /// Opens the rating popup from its resource path and initializes it, optionally
		    /// starting with a search for the given player.
		    /// </summary>
		    public static void Show(string searchedUserName)
		    {
		        var popup = PopUpController.Instance.showPopUp("Rating/Rating");
		        var view = popup.GetComponent<RatingView>();
		        view.InitInstance(searchedUserName);
		    }

		    public static RatingView Instance { get; private set; }

		    /// <summary>
		    /// Instance points at the most recently awakened rating view.
		    /// </summary>
		    private void Awake()
		    {
		        Instance = this;
		    }

			/// <summary>
			/// Polls each frame so a slider move turns into a page request once the slider has
			/// settled.
			/// </summary>
			private void Update()
			{
				UpdatePagination();
			}

			/// <summary>
			/// Order matters here: the controller is prepared, then handlers are subscribed before
			/// the first request so its answer is not missed, and the rows exist before any page
			/// can be drawn.
			/// </summary>
			private void InitInstance(string searchedUserName)
			{
                RatingController.Instance.InitBeforeShow();

				spriteNameTabSelected = "standart_tab1";
				spriteNameTabUnselected = "standart_tab2";

		        if (SearchInputLabel != null)
		        {
		            SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);
		        }

		        if (ShownPageInput != null)
		        {
		            // Returning '\0' for any non-digit rejects that character, so the page field
		            // accepts digits only.
		            ShownPageInput.validator = (currentText, nextChar) =>
		                                           {
                                                       if (Char.IsDigit(nextChar))
                                                       {
                                                           return nextChar;
                                                       }
                                                       return '\0';
		                                           };
		        }

                Subscribe();
                InitRows();
                InitAvatarsDownloading();
                // A search keeps the filter, sort and offset of the shown state, or of the saved
                // one when nothing has been shown yet, and only replaces the searched name.
                if (!string.IsNullOrEmpty(searchedUserName))
                {
                    RatingPageState baseState;
                    if (_shownState == null)
                    {
                        TabEnum loadedTab;
                        // The saved tab is discarded here, so the static _shownTab keeps its last
                        // value.
                        LoadPageState(out baseState, out loadedTab);
                    }
                    else
                    {
                        baseState = _shownState;
                    }
                    var searchState = new RatingPageState(baseState.Filter, baseState.SortedColumn, searchedUserName,
                                                          baseState.SortAscending, baseState.Offset);
                    if (SearchInputLabel != null)
                    {
                        SearchInputLabel.text = searchedUserName;
                    }
                    StartShowingPage(searchState);
                }
                else
                {
                    RatingPageState state;
                    // Without a search, both the page state and the tab come from the saved
                    // settings.
                    LoadPageState(out state, out _shownTab);
                    StartShowingPage(state);
                }

                // The three lists are filled in step, so entry i of the names matches entry i of
                // _tabSelectionItems.
                if (_tabSelection != null)
                {
                    List<string> spriteList = new List<string>();
                    List<string> nameList = new List<string>();
                    _tabSelectionItems = new List<RatingField>();

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_OVERALL"));
                    _tabSelectionItems.Add(RatingField.OVERALL);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_GENERALS"));
                    _tabSelectionItems.Add(RatingField.SUMM_LORDS_LEVELS);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_VICTORIES"));
                    _tabSelectionItems.Add(RatingField.ARENA_WINS);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_ROBBERIES"));
                    _tabSelectionItems.Add(RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_ALIENDSDESTROYED"));
                    _tabSelectionItems.Add(RatingField.DESTROYED_ALIEN_BASES);

                    // _requestedState was just set by StartShowingPage; a sort by a column with no
                    // tab, such as NAME, gives IndexOf -1, so Max selects the first entry,
                    // Overall.
                    int sortedColumnInd = Mathf.Max(0, _tabSelectionItems.IndexOf(_requestedState.SortedColumn));
                    _tabSelection.SetItems(spriteList, null, nameList, null, sortedColumnInd);
                }

                // Built the same way as the tab list: the names and _filterSelectionItems share
                // indices, and the initial selection is the requested filter.
                if (_filterSelection != null)
                {
                    List<string> spriteList = new List<string>();
                    List<string> nameList = new List<string>();
                    _filterSelectionItems = new List<RatingFilter>();

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ALL"));
                    _filterSelectionItems.Add(RatingFilter.ALL);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ALLIES"));
                    _filterSelectionItems.Add(RatingFilter.ALLIES);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ENEMIES"));
                    _filterSelectionItems.Add(RatingFilter.ENEMIES);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ME"));
                    _filterSelectionItems.Add(RatingFilter.ME);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_CLAN"));
                    _filterSelectionItems.Add(RatingFilter.CLANS);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("DIPLOMACY_FRACTION_TITLE"));
                    _filterSelectionItems.Add(RatingFilter.FRACTIONS);

                    spriteList.Add(string.Empty);
                    nameList.Add(AstroLordsLocalization.getValue("PROFILE_RATING_EF_TITLE"));
                    _filterSelectionItems.Add(RatingFilter.EFTITLE);

                    _filterSelection.SetItems(spriteList, null, nameList, null, _filterSelectionItems.IndexOf(_requestedState.Filter));
                }
            }

            public void HideWindow()
            {
                PopUpController.Instance.closePopup();
            }

            /// <summary>
            /// Every popup close raises this event, so it acts only when the closed object is this
            /// view; it then drops the event handlers and the avatar callback.
            /// </summary>
            private void OnPopupControllerClosedPopup(GameObject closedPopup)
            {
                if (closedPopup != gameObject)
                {
                    return;
                }

                Unsubscribe();
                DestroyAvatarsDownloading();
            }

            /// <summary>
            /// Must stay paired with Unsubscribe; the controller events are held by long-lived
            /// instances and would otherwise keep calling a closed view.
            /// </summary>
            private void Subscribe()
            {
                RatingController.Instance.OnRatingPageReceived += OnPageLoaded;
                PopUpController.Instance.onClosePopUp += OnPopupControllerClosedPopup;
				if (_pagination != null)
				{
					_pagination.OnPageChanged += OnPaginationPageChanged;
				}
            }

            private void Unsubscribe()
            {
                RatingController.Instance.OnRatingPageReceived -= OnPageLoaded;
                PopUpController.Instance.onClosePopUp -= OnPopupControllerClosedPopup;
				if (_pagination != null)
				{
					_pagination.OnPageChanged -= OnPaginationPageChanged;
				}
            }

		    private void OnDestroy()
		    {
		    }

			private void OnDisable()
			{
			}
			
			/// <summary>
			/// Filter checkbox handlers act only when their box becomes checked, so a box turning
			/// off does not send a request; ChangeFilter ignores a filter that is already shown.
			/// </summary>
			public void OnFilterAllPressed()
			{
                if (FilterAllCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.ALL);
			    }
			}

			public void OnFilterAlliesPressed()
			{
                if (FilterAlliesCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.ALLIES);
			    }
			}

			public void OnFilterEnemiesPressed()
			{
                if (FilterEnemiesCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.ENEMIES);
			    }
			}
			
			public void OnFilterMePressed()
			{
                if (FilterMeCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.ME);
			    }
			}

			public void OnFilterClansPressed()
			{
                if (FilterClanCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.CLANS);
			    }
			}

			public void OnFilterFractionsPressed()
			{
                if (FilterFractionCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.FRACTIONS);
			    }
			}

			public void OnFilterEFTitlePressed()
			{
                if (FilterEFTitleCheckbox.isChecked)
                {
                    ChangeFilter(RatingFilter.EFTITLE);
			    }
			}

            /// <summary>
            /// Reads the filter at the combobox's selected index; the early return skips selections
            /// made by code.
            /// </summary>
            public void OnFilterComboboxValueChanged()
            {
                if (_programmaticalChangesEnabled)
                {
                    return;
                }

                RatingFilter filter = _filterSelectionItems[_filterSelection.SelectedInd];
                ChangeFilter(filter);
            }

		    public void OnSearchNamePressed()
		    {
                SearchView.ShowSearch(AstroLordsLocalization.getValue("GAME_RATING_SEARCHINRATING"), OnPlayerNameSelected);
		    }

        /// <summary>
        /// Removes a single trailing '|' from the chosen name and ignores the search placeholder
        /// text, so only a real name starts a search.
        /// </summary>
        private void OnPlayerNameSelected(string name)
        {
				if (string.IsNullOrEmpty(name))
				{
					return;
				}

				if (name[name.Length - 1] == '|')
				{
					name = name.Remove(name.Length - 1);
				}

				if (name != AstroLordsLocalization.getValue(searchKey))
				{
					SearchPlayer(name);
				}
			}
            
            /// <summary>
            /// Tab presses force a descending sort by the tab's stat, and pressing the tab already
            /// sorted does nothing, because canChangeAscending is false.
            /// </summary>
            public void OnAliensDestroyedTabPressed()
            {
                ChangeSortColumn(RatingField.DESTROYED_ALIEN_BASES, false, true, TabEnum.AliensDestroyed);
            }

            public void OnGeneralsTabPressed()
            {
                ChangeSortColumn(RatingField.SUMM_LORDS_LEVELS, false, true, TabEnum.Generals);
            }

            public void OnOverallTabPressed()
            {
                ChangeSortColumn(RatingField.OVERALL, false, true, TabEnum.Overall);
            }

            public void OnRobberiesTabPressed()
            {
                ChangeSortColumn(RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS, false, true, TabEnum.Robberies);
            }

            public void OnVictoriesTabPressed()
            {
                ChangeSortColumn(RatingField.ARENA_WINS, false, true, TabEnum.Victories);
			}

			/// <summary>
			/// Finds the tab whose stat column matches the selected entry; the mapping is one to
			/// one, and AliensDestroyed is used if nothing matches.
			/// </summary>
			public void OnTabComboboxValueChanged()
			{
				if (_programmaticalChangesEnabled)
				{
					return;
				}

				RatingField sortedColumn = _tabSelectionItems[_tabSelection.SelectedInd];
				TabEnum chosenTab = TabEnum.AliensDestroyed;
				foreach (TabEnum tab in Enum.GetValues(typeof(TabEnum)))
				{
					if (GetSortColumnByTab(tab) == sortedColumn)
					{
						chosenTab = tab;
					}
				}
                ChangeSortColumn(sortedColumn, false, true, chosenTab);
			}

            /// <summary>
            /// Column header presses toggle the sort direction when that column is already sorted,
            /// and keep the shown tab.
            /// </summary>
            public void OnSortByNumberPressed()
            {
            	ChangeSortColumn(GetSortColumnByTab(TabEnum.Overall), true, false, _shownTab);
            }

            public void OnSortByNamePressed()
            {
                ChangeSortColumn(RatingField.NAME, true, false, _shownTab);
            }

            public void OnSortByCurrTabPressed()
            {
                var sortedColumn = GetSortColumnByTab(_shownTab);
                ChangeSortColumn(sortedColumn, true, false, _shownTab);
            }

            /// <summary>
            /// Maps a tab to the stat column it sorts by; any value outside the enum falls back to
            /// OVERALL.
            /// </summary>
            private static RatingField GetSortColumnByTab(TabEnum tab)
            {
                switch (tab)
                {
                    case TabEnum.AliensDestroyed:
                        return RatingField.DESTROYED_ALIEN_BASES;
                    case TabEnum.Generals:
                        return RatingField.SUMM_LORDS_LEVELS;
                    case TabEnum.Overall:
                        return RatingField.OVERALL;
                    case TabEnum.Robberies:
                        return RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS;
                    case TabEnum.Victories:
                        return RatingField.ARENA_WINS;
                    default:
                        return RatingField.OVERALL;
                }
            }

            public void OnSortByClanPressed()
            {
                ChangeSortColumn(RatingField.CLAN_NAME, true, false, _shownTab);
            }

            public void OnSortByCoordinatesPressed()
            {
                ChangeSortColumn(RatingField.COORDINATES, true, false, _shownTab);
            }

            public void OnSortByEFTitlePressed()
            {
                ChangeSortColumn(RatingField.EFTITLE, true, false, _shownTab);
            }

            public void OnFirstPagePressed()
            {
                ChangePage(0);
            }

            public void OnLastPagePressed()
            {
                if (_shownPage != null)
                {
                    // TotalPagesCount is a count, so the last page index is one less; ChangePage
                    // clamps anything out of range.
                    ChangePage(_shownPage.TotalPagesCount - 1);
                }
            }

            public void OnPrevPagePressed()
            {
                ChangePage(shownPageInd - 1);
            }

            public void OnNextPagePressed()
            {
                ChangePage(shownPageInd + 1);
            }

            /// <summary>
            /// Strips every non-digit, walking backwards so removals don't shift characters still
            /// to be checked, then turns the 1-based number into a page index; for example "Page
            /// 12" becomes "12" and requests index 11. Text with no digits fails to parse, and the
            /// label is rewritten from shownPageInd instead.
            /// </summary>
            public void OnEnteredPage()
            {
                string strPageInd = ShownPageLabel.text;
                for (int i = strPageInd.Length - 1; i >= 0; i--)
                {
                    if (!Char.IsDigit(strPageInd[i]))
                    {
                        strPageInd = strPageInd.Remove(i, 1);
                    }
                }

                int newPageInd;
                if (int.TryParse(strPageInd, out newPageInd))
                {
                    ChangePage(newPageInd - 1);
                }
                else
                {
                    ShownPageLabel.text = shownPageInd.ToString();
                }
            }

		/// <summary>
		/// Only records when the slider moved; the request itself waits in UpdatePagination, so
		/// dragging across many pages sends one request.
		/// </summary>
		public void OnPaginationPageChanged(int page)
		{
			_prevSliderChangeTime = AppGlobalVariables.ServerTick;
		}

		/// <summary>
		/// Fires once the last move is more than SliderReactionDelay ticks old: a move at tick 1000
		/// is requested on the first frame after tick 1300, and resetting to long.MaxValue stops it
		/// from repeating.
		/// </summary>
		private void UpdatePagination()
		{
			if (_prevSliderChangeTime < AppGlobalVariables.ServerTick - SliderReactionDelay)
			{
				ChangePage(_pagination.CurrPage);
				_prevSliderChangeTime = long.MaxValue;
			}
		}

		private void ResetSearch()
		{
		  if (SearchInputLabel != null)
		  {
		      SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);
		  }
		}

        /// <summary>
        /// Uses the search label text when it differs from the localized placeholder, ignoring
        /// case, and otherwise the controller's player name; the result is always upper case.
        /// </summary>
        private string GetSearchedName(RatingFilter filter)
        {
            string searchedName;
            string searchTip = AstroLordsLocalization.getValue(searchKey);
            if (SearchInputLabel != null && SearchInputLabel.text.ToUpper() != searchTip.ToUpper())
            {
                searchedName = SearchInputLabel.text;
            }
            else
            {
				searchedName = RatingController.PlayerName;
            }
            return searchedName.ToUpper();
        }

            /// <summary>
            /// A new filter starts from offset 0, the first page, keeps the sort, and saves the
            /// sort and filter to the local config.
            /// </summary>
            private void ChangeFilter(RatingFilter filter)
            {
                if (_shownState == null || _shownState.Filter == filter)
                {
                    return;
                }
            
                string searchedName = GetSearchedName(filter);
                var state = new RatingPageState(filter, _shownState.SortedColumn, 
                                                searchedName, 
                                                _shownState.SortAscending, 0);
                StartShowingPage(state);
                RatingController.SaveLocalConfig(state.SortedColumn, state.Filter, state.SortAscending);
            }

            /// <summary>
            /// Names are compared ignoring case, so searching for the name already searched sends
            /// nothing; the request uses offset -1 instead of a page start and is not saved to the
            /// local config.
            /// </summary>
            private void SearchPlayer(string playerName)
            {
                if (_shownState == null || _shownState.SearchedUsername.ToUpper() == playerName.ToUpper())
                {
                    return;
                }
                var state = new RatingPageState(_shownState.Filter, _shownState.SortedColumn, playerName, 
                                                _shownState.SortAscending, -1);
                StartShowingPage(state);
            }

		    /// <summary>
		    /// Example: sorted by NAME ascending, a name header press flips it to descending; a
		    /// clan header press then sorts by CLAN_NAME and keeps descending. A tab press sets
		    /// forceSortDescending, so it always ends descending. The tab is stored before the null
		    /// check, so it applies even before the first page arrives.
		    /// </summary>
		    private void ChangeSortColumn(RatingField sortedColumn, bool canChangeAscending, bool forceSortDescending, TabEnum shownTab)
		    {
		        _shownTab = shownTab;
                if (_shownState == null)
                {
                    return;
                }

                bool sortAscending = _shownState.SortAscending;
                if (_shownState.SortedColumn == sortedColumn)
                {
                    if (!canChangeAscending)
                    {
                        return;
                    }
                    sortAscending = !sortAscending;
                }
		        if (forceSortDescending)
		        {
		            sortAscending = false;
		        }

                string searchedName = GetSearchedName(_shownState.Filter);
                var state = new RatingPageState(_shownState.Filter, sortedColumn, searchedName,
                                                sortAscending, -1);
                StartShowingPage(state);
                RatingController.SaveLocalConfig(state.SortedColumn, state.Filter, state.SortAscending);
            }
                                                             
            /// <summary>
            /// Paging clears the search, both in the label and by requesting an empty name, and
            /// computes the offset from the page index: page 3 with 14 rows gives offset 42. With
            /// zero pages, Mathf.Clamp turns any non-negative index into -1, which the guard below
            /// drops.
            /// </summary>
            private void ChangePage(int page)
            {
                if (_shownState == null || _shownPage == null)
                {
                    return;
                }

                if (SearchInputLabel != null)
                {
                    SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);
                }

                var totalPagesCount = _shownPage.TotalPagesCount;
                page = Mathf.Clamp(page, 0, totalPagesCount - 1);
                if (shownPageInd == page || page == -1)
                {
                    return;
                }

                // The index is updated before the answer arrives, so repeated next presses step
                // from the requested page.
                shownPageInd = page;
                var state = new RatingPageState(_shownState.Filter, _shownState.SortedColumn, string.Empty,
                                                _shownState.SortAscending, shownPageInd * _pageSize);
                StartShowingPage(state);
            }

			/// <summary>
			/// Changes the searched name on the shown state object in place, then requests that
			/// same state again.
			/// </summary>
			public void Refresh()
			{
				_shownState.ChangePlayerName(GetSearchedName(_shownState.Filter));
				StartShowingPage(_shownState);
			}

            /// <summary>
            /// Only the latest request counts: each call overwrites _requestedState, so answers to
            /// earlier requests are ignored when they arrive.
            /// </summary>
            private void StartShowingPage(RatingPageState state)
            {
                _requestedState = state;
                RatingController.Instance.RequestPage(state, _pageSize);
            }

		    /// <summary>
		    /// Drops null pages and pages for any state other than the latest request, and resets
		    /// the search label in those cases.
		    /// </summary>
		    private void OnPageLoaded(RatingPage page)
		    {
                if (page == null || !page.PageState.Equals(_requestedState))
                {
                    ResetSearch();
                    return;
                }

			    ShowRatingPage(page, _shownTab);
		    }

            /// <summary>
            /// The page state becomes the shown state and is saved to settings on every page, so
            /// reopening the popup returns to the same filter, sort, offset and tab.
            /// </summary>
            private void ShowRatingPage(RatingPage page, TabEnum shownTab)
            {
                _shownState = page.PageState;
                _shownTab = shownTab;
                SaveShownState(_shownState, _shownTab);

                ShowRatingPageState(page.PageState, shownTab);
                _shownPage = page;
                _lastShownPage = page;

                if (PagesCountLabel != null)
                {
                    PagesCountLabel.text = page.TotalPagesCount.ToString();
                }

				if (_pagination != null)
				{
					_pagination.SetPagesCount(page.TotalPagesCount, page.PageState.Offset/_pageSize);
				}

                // The offset is divided in integers before the cast, so this is the whole page
                // index: offset 28 with 14 rows gives index 2, shown as page 3.
                shownPageInd = Mathf.CeilToInt((float)(page.PageState.Offset / _pageSize));
                if (ShownPageLabel != null)
                {
                    ShownPageLabel.text = (shownPageInd + 1).ToString();
                }

                ShowRows(page, shownTab);
            }

            /// <summary>
            /// Brings every control in line with the state, so it also corrects controls that a
            /// user action changed before the answer came.
            /// </summary>
            private void ShowRatingPageState(RatingPageState state, TabEnum shownTab)
            {
                #region Filter
                // Only FilterAllCheckbox is checked for null; the other checkboxes are assumed to
                // be set whenever it is.
                if (FilterAllCheckbox != null)
                {
                    switch (state.Filter)
                    {
                        case RatingFilter.ALL:
                            FilterAllCheckbox.isChecked = true;
                            break;
                        case RatingFilter.ALLIES:
                            FilterAlliesCheckbox.isChecked = true;
                            break;
                        case RatingFilter.CLANS:
                            FilterClanCheckbox.isChecked = true;
                            break;
                        case RatingFilter.ENEMIES:
                            FilterEnemiesCheckbox.isChecked = true;
                            break;
                        case RatingFilter.ME:
                            FilterMeCheckbox.isChecked = true;
                            break;
                        case RatingFilter.FRACTIONS:
                            FilterFractionCheckbox.isChecked = true;
                            break;
                        case RatingFilter.EFTITLE:
                            FilterEFTitleCheckbox.isChecked = true;
                            break;
                    }
                }
                #endregion

                #region Tab

                // All five update descriptions are hidden first, so only the shown tab's
                // description remains visible after the switch below.
                overallRatingUpdatingDescription.gameObject.SetActive(false);
                generalsRatingUpdatingDescription.gameObject.SetActive(false);
                victoriesRatingUpdatingDescription.gameObject.SetActive(false);
                robberiesRatingUpdatingDescription.gameObject.SetActive(false);
                aliensDestroyedRatingUpdatingDescription.gameObject.SetActive(false);

                switch (shownTab)
                {
                    case TabEnum.Victories:
                        UnsetTabs();
                        if (VictoriesTabBackground != null)
                        {
                            VictoriesTabBackground.spriteName = spriteNameTabSelected;
                        }
                        if (TabRowCaptionLabel != null)
                        {
                            TabRowCaptionLabel.text = AstroLordsLocalization.getValue(victoriesTitleKey);
                        }
				victoriesRatingUpdatingDescription.gameObject.SetActive(true);
                        break;

                    case TabEnum.AliensDestroyed:
                        UnsetTabs();
                        if (AliensDestroyedTabBackground != null)
                        {
                            AliensDestroyedTabBackground.spriteName = spriteNameTabSelected;
                        }
                        if (TabRowCaptionLabel != null)
                        {
                            TabRowCaptionLabel.text = AstroLordsLocalization.getValue(aliensDestroyedTitleKey);
                        }
                aliensDestroyedRatingUpdatingDescription.gameObject.SetActive(true);
                        break;

                    case TabEnum.Generals:
                        UnsetTabs();
                        if (GeneralsTabBackground != null)
                        {
                            GeneralsTabBackground.spriteName = spriteNameTabSelected;
                        }
                        if (TabRowCaptionLabel != null)
                        {
                            TabRowCaptionLabel.text = AstroLordsLocalization.getValue(generalsTitleKey);
                        }
				generalsRatingUpdatingDescription.gameObject.SetActive(true);
                        break;

                    case TabEnum.Robberies:
                        UnsetTabs();
                        if (RobberiesTabBackground != null)
                        {
                            RobberiesTabBackground.spriteName = spriteNameTabSelected;
                        }
                        if (TabRowCaptionLabel != null)
                        {
                            TabRowCaptionLabel.text = AstroLordsLocalization.getValue(robberiesTitleKey);
                        }
				robberiesRatingUpdatingDescription.gameObject.SetActive(true);
                        break;

                    case TabEnum.Overall:
                        UnsetTabs();
                        if (OverallTabBackground != null)
                        {
                            OverallTabBackground.spriteName = spriteNameTabSelected;
                        }
                        if (TabRowCaptionLabel != null)
                        {
						TabRowCaptionLabel.text = AstroLordsLocalization.getValue(overallTitleKey);
					}
				overallRatingUpdatingDescription.gameObject.SetActive(true);
				break;
                }
                _shownTab = shownTab;

				// The flag stays set while SelectedInd changes so OnTabComboboxValueChanged
				// returns early instead of sending a request; a column with no tab selects the
				// first entry.
				if (_tabSelection != null)
				{
					_programmaticalChangesEnabled = true;
					int tabSelectInd = _tabSelectionItems.IndexOf(state.SortedColumn);
					_tabSelection.SelectedInd = Mathf.Max(0, tabSelectInd);
					_programmaticalChangesEnabled = false;
				}
                #endregion

                #region Sort
                // Every sort arrow is hidden first, so at most one arrow is visible after the
                // switch below; TabColumnSortAscendingView being set stands in for the whole set.
                if (TabColumnSortAscendingView != null)
			{
                    TabColumnSortAscendingView.gameObject.SetActive(false);
                    TabColumnSortDescendingView.gameObject.SetActive(false);
                    NameSortAscendingView.gameObject.SetActive(false);
                    NameSortDescendingView.gameObject.SetActive(false);
                    ClanSortAscendingView.gameObject.SetActive(false);
                    ClanSortDescendingView.gameObject.SetActive(false);
                    TitleSortAscendingView.gameObject.SetActive(false);
                    TitleSortDescendingView.gameObject.SetActive(false);
                    CoordinatesSortAscendingView.gameObject.SetActive(false);
                    CoordinatesSortDescendingView.gameObject.SetActive(false);
                }

                switch (state.SortedColumn)
                {
                    // All five stat columns share one arrow pair, the tab column, since only the
                    // shown tab's stat has its own column.
                    case RatingField.ARENA_WINS:
                    case RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS:
                    case RatingField.DESTROYED_ALIEN_BASES:
                    case RatingField.SUMM_LORDS_LEVELS:
                    case RatingField.OVERALL:
					if (TabColumnSortAscendingView != null)
					{
						if (state.SortAscending)
						{
							TabColumnSortAscendingView.gameObject.SetActive(true);
						}
						else
						{
							TabColumnSortDescendingView.gameObject.SetActive(true);
						}
					}
                        break;

                    case RatingField.NAME:
					if (TabColumnSortAscendingView != null)
					{
						if (state.SortAscending)
						{
							NameSortAscendingView.gameObject.SetActive(true);
						}
						else
						{
							NameSortDescendingView.gameObject.SetActive(true);
						}
					}
                        break;

                    case RatingField.CLAN_NAME:
					if (TabColumnSortAscendingView != null)
					{
						if (state.SortAscending)
						{
							ClanSortAscendingView.gameObject.SetActive(true);
						}
						else
						{
							ClanSortDescendingView.gameObject.SetActive(true);
						}
					}
                        break;

                    case RatingField.EFTITLE:
					if (TabColumnSortAscendingView != null)
					{
						if (state.SortAscending)
						{
							TitleSortAscendingView.gameObject.SetActive(true);
						}
						else
						{
							TitleSortDescendingView.gameObject.SetActive(true);
						}
					}
                        break;

                    case RatingField.COORDINATES:
					if (TabColumnSortAscendingView != null)
					{
						if (state.SortAscending)
						{
							CoordinatesSortAscendingView.gameObject.SetActive(true);
						}
						else
						{
							CoordinatesSortDescendingView.gameObject.SetActive(true);
						}
					}
                        break;
                 }
                #endregion
            }

		/// <summary>
		/// Resets every tab background to the unselected sprite before one is marked selected; only
		/// the first background is checked for null.
		/// </summary>
		private void UnsetTabs()
		    {
		        if (AliensDestroyedTabBackground != null)
		        {
			        AliensDestroyedTabBackground.spriteName = spriteNameTabUnselected;
		            GeneralsTabBackground.spriteName = spriteNameTabUnselected;
		            OverallTabBackground.spriteName = spriteNameTabUnselected;
		            RobberiesTabBackground.spriteName = spriteNameTabUnselected;
		            VictoriesTabBackground.spriteName = spriteNameTabUnselected;
		        }
		    }

		    /// <summary>
		    /// Builds a fixed pool of _pageSize rows under the grid, after destroying any earlier
		    /// pool. The template row is hidden so it never shows as a row itself.
		    /// </summary>
		    private void InitRows()
		    {
		        _ratingRowPrefab.gameObject.SetActive(false);
                if (_ratingRows != null)
                {
                    for (int i = _ratingRows.Count - 1; i >= 0; i--)
                    {
                        Destroy(_ratingRows[i].gameObject);
                    }
                } 

                _ratingRows = new List<RatingRecordView>();
		        for (int i = 0; i < _pageSize; i++)
		        {
		            RatingRecordView recordView = ClassUtils.Instantiate(_ratingRowPrefab, false) as RatingRecordView;
		            recordView.transform.parent = RowsGrid.transform;
		            recordView.transform.localScale = Vector3.one;
                    recordView.transform.localPosition = Vector3.zero;
		            _ratingRows.Add(recordView);
		        }
		    }

            /// <summary>
            /// Row i shows rank offset + i + 1 and is highlighted when the highlighted index equals
            /// its absolute position offset + i; with offset 28, the first row shows 29 and is
            /// highlighted for index 28. Pooled rows beyond the record count are hidden, so a page
            /// must hold no more records than the pool size.
            /// </summary>
            private void ShowRows(RatingPage page, TabEnum shownTab)
            {
                // Pending avatar requests from the previous page are dropped, so late downloads no
                // longer reach the reused rows.
                ResetAvatarDownloading();
                for (int i = 0; i < page.PlayerRecords.Count; i++)
                {
                    _ratingRows[i].gameObject.SetActive(true);
                    _ratingRows[i].Show(page.PageState.Offset + i + 1, page.PlayerRecords[i], 
                                        shownTab, page.HighlightedPlayerIndex == (i + page.PageState.Offset));
                }
                for (int i = page.PlayerRecords.Count; i < _ratingRows.Count; i++)
                {
                    _ratingRows[i].gameObject.SetActive(false);
                }
                RowsGrid.Reposition();
                RowsGrid.repositionNow = true;
            }

            #region Avatars
            /// <summary>
            /// The avatar event is static on RatingController, so DestroyAvatarsDownloading must
            /// remove this handler when the popup closes.
            /// </summary>
            private void InitAvatarsDownloading()
            {
                _avatarRequests = new Dictionary<string, List<UITexture>>();
                RatingController.OnAvatarLoaded += OnAvatarDownloaded;
            }

            private void DestroyAvatarsDownloading()
            {
                RatingController.OnAvatarLoaded -= OnAvatarDownloaded;
            }

            /// <summary>
            /// An empty URL is ignored; a URL already pending gets one more texture in its list,
            /// and StartLoadAvatar is still called again.
            /// </summary>
            private void AddAvatarDownloadRequest(string url, UITexture avatarSprite)
            {
                if (url == null || url == string.Empty)
                {
                    return;
                }

                if (_avatarRequests.ContainsKey(url))
                {
                    _avatarRequests[url].Add(avatarSprite);
                }
                else
                {
                    _avatarRequests.Add(url, new List<UITexture> { avatarSprite });
                }

                RatingController.StartLoadAvatar(url);
            }

            /// <summary>
            /// Fills every texture waiting on the URL and removes the entry, so a second callback
            /// for the same URL changes nothing; URLs not pending are ignored.
            /// </summary>
            private void OnAvatarDownloaded(string url, Texture2D avatar)
            {
                if (!_avatarRequests.ContainsKey(url))
                {
                      return;
                }

                var avatarSprites = _avatarRequests[url];
                foreach (var avatarSprite in avatarSprites)
                {
                    avatarSprite.mainTexture = avatar;
                }
                _avatarRequests.Remove(url);
            }

            private void ResetAvatarDownloading()
            {
                _avatarRequests.Clear();
            }
            #endregion

            #region Managing saved page
            /// <summary>
            /// Rebuilds the last saved state from settings, casting the stored integers back to the
            /// enums, with the current player as the searched name.
            /// </summary>
            private void LoadPageState(out RatingPageState state, out TabEnum tab)
            {
                state = new RatingPageState(
                    (RatingFilter)SettingsController.GetSettingInt(SettingsController.SettingsEnum.RatingFilter),
                    (RatingField)SettingsController.GetSettingInt(SettingsController.SettingsEnum.RatingSortedColumn),
                    PlayerModel.CurrPlayerName,
                    SettingsController.GetSetting(SettingsController.SettingsEnum.RatingSortAscending),
                    SettingsController.GetSettingInt(SettingsController.SettingsEnum.RatingOffset));
                tab = (TabEnum)SettingsController.GetSettingInt(SettingsController.SettingsEnum.RatingTab);
            }

            /// <summary>
            /// Writes the same five settings that LoadPageState reads, with the enums stored as
            /// integers.
            /// </summary>
            private void SaveShownState(RatingPageState state, TabEnum tab)
            {
                SettingsController.SetSetting(SettingsController.SettingsEnum.RatingFilter, (int)state.Filter);
                SettingsController.SetSetting(SettingsController.SettingsEnum.RatingSortedColumn, (int)state.SortedColumn);
                SettingsController.SetSetting(SettingsController.SettingsEnum.RatingSortAscending, state.SortAscending);
                SettingsController.SetSetting(SettingsController.SettingsEnum.RatingOffset, state.Offset);
                SettingsController.SetSetting(SettingsController.SettingsEnum.RatingTab, (int)tab);
            }
            #endregion
        }
}
