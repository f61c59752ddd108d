/*
 * Builds one page of the rating table from a server response and tracks which query produced it.
 * The parsing constructor reads the success flag, the highlighted index, the start position and
 * the total count from a CommandData. It turns each row into a RatingRecord, passes each row's
 * details to PlayerShortInfoManager and sends the current player's overall score to
 * SteamController. It then writes the acknowledged start position back into the RatingPageState it
 * was given. A page reports itself outdated thirty seconds of real time after it was built, and
 * its page count depends on RatingView.Instance for the page size.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.UI.Rating
{
    public class RatingPage
    {
        /// <summary>
        /// Seconds of real time after construction before IsOutdated turns true.
        /// </summary>
        private const float _cachedPageLifeDuration = 30f;
        /// <summary>
        /// Held by reference: the parsing constructor overwrites its Offset, so whoever passed the
        /// state sees the change.
        /// </summary>
        public readonly RatingPageState PageState;
        public readonly List<RatingRecord> PlayerRecords;
        /// <summary>
        /// Size of the whole query result, not of PlayerRecords; stays 0 on failure, or when the
        /// response has no count and there is no previous page.
        /// </summary>
        public readonly int TotalRecordsInRequest;
        /// <summary>
        /// Taken from the response's "index" field; left at 0 when the request failed.
        /// </summary>
        public readonly int HighlightedPlayerIndex;
        /// <summary>
        /// Uses realtimeSinceStartup, which Time.timeScale does not affect, so pausing the game
        /// does not extend the cache life.
        /// </summary>
        private float _receivingTime;

        /// <summary>
        /// Wraps records already in hand; TotalRecordsInRequest and HighlightedPlayerIndex stay 0,
        /// so TotalPagesCount is 0 for such a page.
        /// </summary>
        public RatingPage(List<RatingRecord> playerRecords, RatingPageState pageState)
        {
            PlayerRecords = playerRecords;
            PageState     = pageState;
            _receivingTime = Time.realtimeSinceStartup;
        }

        public RatingPage(CommandData data,
                          RatingPageState requestedState,
                          RatingPage prevPage,
                          int pageSize)
        {
            PlayerRecords = new List<RatingRecord>();
            PageState = requestedState;
            _receivingTime = Time.realtimeSinceStartup;

            bool success = data.GetBool("success");
            // On failure the page is returned empty and the state's Offset is left as it was,
            // because this return comes before SetOffsetWhenAcknowlaged.
            if (success == false)
            {
                TotalRecordsInRequest = 0;
                return;
            }

            int index = data.GetInt("index");
            HighlightedPlayerIndex = index;
            int startPosition = 0;
            if (data.ContainsKey("startPosition"))
            {
                startPosition = data.GetInt("startPosition");
            }
            else if (data.ContainsKey("index"))
            {
                // Rounds the index down to the first row of its page: index 47 with pageSize 20
                // gives 47/20 = 2, so startPosition = 40.
                int indInPage = index/pageSize;
                startPosition = indInPage*pageSize;
            }
            else if (requestedState.SearchedUsername == string.Empty)
            {
                // Only a non-search request reaches this warning; a search with no position
                // silently keeps startPosition at 0.
                Debug.LogWarning("Server should put StartPosition into its response about rating");
            }

            if (data.ContainsKey("count"))
            {
                TotalRecordsInRequest  = data.GetInt("count");
            }
            else if (prevPage != null)
            {
                // Falls back to the previous page's page count times pageSize, which rounds up to
                // whole pages: 45 records at size 20 give 3 pages, so 60.
                TotalRecordsInRequest = prevPage.TotalPagesCount*pageSize;
            }
            else
            {
                Debug.Log("Rating hand't received total pages count");
            }

            // Missing clan, fraction and avatar become empty strings, and progress and rank
            // default to 0; the name is upper-cased here and again in RatingRecord.
            ArrayList ratingRows = data.GetArray("ratingRows");
            foreach (object item in ratingRows)
            {
                CommandData commandData = item as CommandData;
                string playerName = commandData.GetString("name").ToUpper();
                string clanName = commandData.GetString("clanName", string.Empty);
                string fraction = commandData.GetString("fraction", string.Empty);
                string avatar;
                if (commandData.ContainsKey("avatar"))
                {
                    avatar = commandData.GetString("avatar");
                }
                else
                {
                    avatar = string.Empty;
                }
                int enemyBaseSuccessfulAttacks = commandData.GetInt("enemyBaseSuccessfulAttacks");
                int capturedAsteroids = commandData.GetInt("capturedAsteroids");
                int lords = commandData.GetInt("lords");
                int destroyedAlienBases = commandData.GetInt("destroyedAlienBases");
                int arenaWins = commandData.GetInt("arenaWins");
                float overall = commandData.GetFloat("overall");
                int level = commandData.GetInt("progress", 0);
                int rank = commandData.GetInt("rank", 0);
                // Each time a parsed page contains the current player, their overall score is
                // pushed to the Steam leaderboard.
                if (playerName == AstroLords.Player.PlayerModel.CurrPlayerName)
                {
                    SteamController.UpdateLeaderboard(overall);
                }

                float lat = commandData.GetFloat("lat");
                float lng = commandData.GetFloat("lng");
                // The "progress" value goes into the guildInd slot; rank is not stored in the
                // record and reaches only PlayerShortInfoManager.
                RatingRecord rec = new RatingRecord(
                    arenaWins, overall, enemyBaseSuccessfulAttacks,
                    destroyedAlienBases, capturedAsteroids,
                    lords, avatar, playerName,
                    clanName, fraction, level,
                    lat, lng);
                PlayerShortInfoManager.UpdatePlayer(playerName, clanName, fraction, avatar, level, rank);
                PlayerRecords.Add(rec);
            }
            // Runs only after every row is read, so Offset changes only on a successful parse, and
            // that alters Equals for non-search states.
            PageState.SetOffsetWhenAcknowlaged(startPosition);
        }

        public int TotalPagesCount
        {get{
            // With no RatingView there is no page size, so the count is 0; otherwise it rounds up:
            // 45 records at size 20 give ceil(2.25) = 3.
            if (RatingView.Instance == null)
            {
                return 0;
            }
            return Mathf.CeilToInt(TotalRecordsInRequest/(float) RatingView.Instance.PageSize);
        }}

        public bool IsOutdated
        {get
        {
            // True once more than 30 seconds have passed since the page was built.
            return _receivingTime + _cachedPageLifeDuration < Time.realtimeSinceStartup;
        }}
    }


    /// <summary>
    /// Read-only values for one row of the rating table.
    /// </summary>
    public class RatingRecord
    {
        public readonly int ArenaWinsNum;
        public readonly float RatingOverall;
        public readonly int EnemyBaseSuccessfulAttacksNum;
        public readonly int DestroyedAlienBasesNum;
        public readonly int CapturedAsteroidsNum;
        public readonly int SummLordsLevels;
        public readonly string AvatarURL;
        public readonly string PlayerName;
        public readonly string ClanName;
        public readonly string FractionName;
        /// <summary>
        /// Filled from the response's "progress" field.
        /// </summary>
        public readonly int GuildInd;
        public readonly float Lattitude;
        public readonly float Longitude;

        public RatingRecord(int arenaWinsNum,
                            float ratingOverall,
                            int enemyBaseSuccessfulAttacksNum,
                            int destroyedAlienBasesNum,
                            int capturedAsteroidsNum,
                            int summLordsLevels,
                            string avatarURL,
                            string playerName,
                            string clanName,
                            string fractionName,
                            int guildInd,
                            float lattitude,
                            float longitude)
        {
            ArenaWinsNum = arenaWinsNum;
            RatingOverall = ratingOverall;
            EnemyBaseSuccessfulAttacksNum = enemyBaseSuccessfulAttacksNum;
            DestroyedAlienBasesNum = destroyedAlienBasesNum;
            CapturedAsteroidsNum = capturedAsteroidsNum;
            SummLordsLevels = summLordsLevels;
            AvatarURL = avatarURL;
            PlayerName = playerName.ToUpper();
            ClanName = clanName;
            FractionName = fractionName;
            GuildInd = guildInd;
            Lattitude = lattitude;
            Longitude = longitude;
        }
    }

    
    /// <summary>
    /// Describes a rating query: filter, sort column and direction, optional username search and
    /// the page offset.
    /// </summary>
    public class RatingPageState
    {
        public readonly AstroLords.Domain.RatingFilter Filter;
        public readonly AstroLords.Domain.RatingField SortedColumn;
        public string SearchedUsername
        {
            get; private set;
        }
        public readonly bool SortAscending;
        public int Offset
        {
            get;
            private set;
        }

        public RatingPageState(AstroLords.Domain.RatingFilter filter,
                               AstroLords.Domain.RatingField sortedColumn,
                               string    searchedUsername,
                               bool      sortAscending,
                               int       offset)
        {
            Filter = filter;
            SortedColumn = sortedColumn;
            SearchedUsername = searchedUsername;
            SortAscending = sortAscending;
            Offset = offset;
        }

        /// <summary>
        /// Called by the parsing RatingPage constructor with the start position the server
        /// confirmed.
        /// </summary>
        public void SetOffsetWhenAcknowlaged(int offset)
        {
            Offset = offset;
        }

        public void ChangePlayerName(string newName)
        {
            SearchedUsername = newName;
        }

        /// <summary>
        /// Offset counts only when this state's SearchedUsername is empty; a search state matches
        /// any offset if the other fields are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            RatingPageState testState = obj as RatingPageState;
            return testState != null
                && testState.Filter        == Filter
                && testState.SortedColumn  == SortedColumn
                && testState.SearchedUsername     == SearchedUsername
                && testState.SortAscending == SortAscending
                && (testState.Offset       == Offset ||
                        SearchedUsername      != string.Empty)
                ;
        }
    }
}
