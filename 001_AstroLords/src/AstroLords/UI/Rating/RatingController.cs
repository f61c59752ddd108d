/*
 * Keeps a single controller, persistent across scenes, that requests leaderboard pages from the
 * server. It matches each response to its request by message id and hands the built page to
 * OnRatingPageReceived subscribers. Each RequestPage call stores its page state under the returned
 * Guid. The response handler looks that state up and builds a RatingPage with the previously
 * received page, or delivers null after showing an error alert. Delivered pages go into a cache
 * that Update trims to its size limit each frame. Saved PlayerPrefs defaults can override the sort
 * and filter config, and avatars load by coroutine and are announced through a static event keyed
 * by URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.UI.Rating
{
    public class RatingController : MonoBehaviour
    {
        public static RatingController Instance;
        public RatingConfig Config { get; private set; }

       

        #region // constants

        /// <summary>
        /// Upper bound on cached pages; UpdateCache drops the oldest pages beyond it.
        /// </summary>
        private const int maxCachedPagesSize = 20;
        public const bool FakeData = false;
        #endregion

        #region // pages caching

        private List<RatingPage> _cachedPages;
        /// <summary>
        /// Page delivered most recently, which is null after an error; it is passed to the next
        /// RatingPage constructor.
        /// </summary>
        private RatingPage lastReceivedPage;
        /// <summary>
        /// Pending requests, keyed by the message id returned when each request is sent.
        /// </summary>
        private Dictionary<Guid, RatingPageState> _pageRequests;

        #endregion

        public event Action<RatingPage> OnRatingPageReceived;
        public static event Action<string, Texture2D> OnAvatarLoaded;

        #region Initialization

        void Awake()
        {
            // A second controller destroys itself before creating state or subscribing, so only
            // the first instance handles responses.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            _cachedPages = new List<RatingPage>();

            _pageRequests = new Dictionary<Guid, RatingPageState>();

            InitConfig();

            Subscribe();
            // Kept across scene loads, so pending requests and the page cache stay alive.
            DontDestroyOnLoad(this);
        }

        void OnDestroy()
        {
            UnSubscribe();
        }

        public void InitBeforeShow()
        {
            InitPageManaging();
        }

        private void InitConfig()
        {
            // Saved PlayerPrefs defaults, when present, take precedence over the config from
            // ConfigController.
            RatingConfig localConfig = LoadLocalConfig();
            Config = ConfigController.Instance.getConfig<RatingConfig>();
            if (localConfig != null)
                Config = localConfig;
        }

        public static RatingConfig LoadLocalConfig()
        {
            // The sort field key alone decides whether saved defaults exist. The other two keys
            // are then read anyway, and any missing key reads as 0.
            if (!PlayerPrefs.HasKey("defaultSortField"))
                return null;
            RatingField defaultSortField = (RatingField) PlayerPrefs.GetInt("defaultSortField");
            RatingFilter defaultFilter = (RatingFilter)PlayerPrefs.GetInt("defaultFilter");
            bool defaultAscending = PlayerPrefs.GetInt("defaultAscending") == 1 ? true : false;
            
            CommandData data = new CommandData();
            // The stored ints are cast to their enums and written as enum names into the
            // CommandData for RatingConfig.
            data.SetString("defaultSortField", defaultSortField.ToString());
            data.SetString("defaultFilter", defaultFilter.ToString());
            data.SetBool("defaultAscending", defaultAscending);

            return new RatingConfig(data);
        }

        public static void SaveLocalConfig(RatingField defaultSortField, RatingFilter defaultFilter, bool defaultAscending)
        {
            // Enums are stored as ints and the ascending flag as 1 or 0; LoadLocalConfig reverses
            // this.
            PlayerPrefs.SetInt("defaultSortField", (int)defaultSortField);
            PlayerPrefs.SetInt("defaultFilter", (int)defaultFilter);
            PlayerPrefs.SetInt("defaultAscending", defaultAscending ? 1 : 0);
        }

        public static void ResetLocalConfig()
        {
            PlayerPrefs.DeleteKey("defaultSortField");
            PlayerPrefs.DeleteKey("defaultFilter");
            PlayerPrefs.DeleteKey("defaultAscending");
        }

        #endregion

        #region Event handling
        void Subscribe()
        {
            NetworkCommandsProcessor.Instance.OnGetRatingPageResponse += OnRatingPageReceivedHandler;
        }

        void UnSubscribe()
        {
            NetworkCommandsProcessor.Instance.OnGetRatingPageResponse -= OnRatingPageReceivedHandler;
        }
        #endregion // Event handling

        #region return page

        private void InitPageManaging()
        {
            // A single space also counts as a missing name. This check only logs an error and does
            // not stop the rating view.
            if (PlayerName == " " || PlayerName == string.Empty || PlayerName == null)
            { 
                Debug.LogError("Player name hasnt received yet, rating can start only after player name received");
            }
        }

        public void RequestPage(RatingPageState state, int pageSize)
        {
            Guid messageId;
            // A search for one's own name, compared case-insensitively through ToUpper (so "pilot"
            // matches "PILOT"), requests the current player's page instead of a name search.
            if (state.SearchedUsername != null && state.SearchedUsername.ToUpper() == PlayerName.ToUpper())
            {
                messageId = NetworkCommandsProcessor.Instance.SendCurrentPlayerRatingPageRequest(state.Filter, state.SortedColumn, state.SortAscending, pageSize);
            }
            else if (state.SearchedUsername != string.Empty && state.SearchedUsername != null)
            {
                // Any other non-empty name requests the page for that named player.
                messageId = NetworkCommandsProcessor.Instance.SendPointedPlayerRatingPageRequest(state.SearchedUsername, state.Filter, state.SortedColumn, state.SortAscending, pageSize);
            }
            else
            {
                // With no name, the page is requested by offset.
                messageId = NetworkCommandsProcessor.Instance.SendCertainRatingPageRequest(state.Offset, state.Filter, state.SortedColumn, state.SortAscending, pageSize);
            }
            // The state is kept so the response can be built with the filter, sort and offset it
            // was requested with.
            _pageRequests.Add(messageId, state);
        }

        void OnRatingPageReceivedHandler(CommandData data)
        {
            string messageId = data.GetString("messageId");
            // The response echoes the request's message id as a string.
            Guid messageGuid = new Guid(messageId);

            // Responses with no pending request are logged and otherwise ignored.
            if (!_pageRequests.ContainsKey(messageGuid))
            {
                Debug.Log("Rating received page it wasn't asking for");
                _pageRequests.Remove(messageGuid);
                return;
            }

            string errorCode = NetworkCommandsProcessor.GetError(data);
            if (errorCode != AppGlobalConstants.ErrorCodes.None)
            {
                // On error, listeners still receive a delivery, with null as the page.
                PopUpController.Instance.showAlertWithMessageKey(errorCode);
                _pageRequests.Remove(messageGuid);
                DeliverReceivedPage(null);
                return;
            }

            RatingPageState pageState = _pageRequests[messageGuid];
            _pageRequests.Remove(messageGuid);

            // The page is built from the previous page and the page size reported by RatingView.
            RatingPage page = new RatingPage(data, pageState, lastReceivedPage, RatingView.Instance.PageSize);
            DeliverReceivedPage(page);
        }

        private void DeliverReceivedPage(RatingPage receivedPage)
        {
            // Listeners run before lastReceivedPage is updated, so during the callback it still
            // holds the earlier page.
            if (OnRatingPageReceived != null)
                OnRatingPageReceived.Invoke(receivedPage);
            lastReceivedPage = receivedPage;

            // Null pages from errors are cached as well.
            AddPageToCache(receivedPage);
        }

        #endregion

        #region  page caching

        void AddPageToCache(RatingPage page)
        {
            _cachedPages.Add(page);
        }

        void DebugLogPage(RatingPage page)
        {
            string msg = string.Format("Rating page:\n searched username={0}, filter={1}, sort column={2},  ascending={3}, offset={4}\n rows count = {5}",
                                        page.PageState.SearchedUsername, page.PageState.Filter, page.PageState.SortedColumn, page.PageState.SortAscending, page.PageState.Offset, page.PlayerRecords.Count);
            foreach (RatingRecord record in page.PlayerRecords)
            {
                msg += string.Format("\nname=\"{0}\", avatar=\"{1}\", arenawins={2}, overall={3}, capturedasteroids={4}, destroyedaliens={5}, enemyattacks={6}, coo={7}:{8}, lords={9}", 
                                     record.PlayerName, record.AvatarURL, record.ArenaWinsNum, record.RatingOverall, record.CapturedAsteroidsNum, record.DestroyedAlienBasesNum, record.EnemyBaseSuccessfulAttacksNum, 
                                     record.Lattitude, record.Longitude, record.SummLordsLevels);
            }
            Debug.Log(msg);
        }

        #endregion

        /// <summary>
        /// Read on every access from the current player model.
        /// </summary>
        public static string PlayerName { get { return AstroLords.Player.PlayerModel.CurrPlayer.Name;} }

        #region cached pages managing

        /// <summary>
        /// Trims from the front, oldest first; for example, with 23 cached pages the three oldest
        /// are removed, leaving 20.
        /// </summary>
        void UpdateCache()
        {
            if (_cachedPages == null)
                return;
            
            while (_cachedPages.Count > maxCachedPagesSize)
            {
                _cachedPages.RemoveAt(0);
            }
        }

        void Update()
        {
            UpdateCache();
        }

        #endregion

        #region Avatars downloading

        /// <summary>
        /// Requires Instance to exist, because the coroutine runs on it.
        /// </summary>
        public static void StartLoadAvatar(string url)
        {
            Instance.StartCoroutine(StartingLoadingAvatar(url));
        }

        static IEnumerator StartingLoadingAvatar(string url)
        {
            WWW loader = new WWW(url);
            yield return loader;
            
            // On a download error the message is logged and no event is raised.
            if(!string.IsNullOrEmpty(loader.error))
            {
                Debug.Log(loader.error);
                yield break;
            }

            OnAvatarLoadingFinished(url, loader.texture);
        }

        static void OnAvatarLoadingFinished(string url, Texture2D avatar)
        {
            // Subscribers receive the URL together with the texture, so they can tell which
            // request it answers.
            if (OnAvatarLoaded != null)
                OnAvatarLoaded(url, avatar);
        }
        #endregion
    }
}
