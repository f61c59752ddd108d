// Stand-in for the Steamworks wrapper: callback registrations and the callback structs that
// SteamController listens for. With no Steam client nothing is ever dispatched, so the handlers
// given here are kept but never called.
using System;

namespace Steamworks
{
    /// <summary>A registration for one kind of broadcast callback.</summary>
    public sealed class Callback<T> where T : struct
    {
        private readonly Action<T> _handler;

        private Callback(Action<T> handler)
        {
            _handler = handler;
        }

        public static Callback<T> Create(Action<T> handler)
        {
            return new Callback<T>(handler);
        }
    }

    /// <summary>A registration for the result of one asynchronous call.</summary>
    public sealed class CallResult<T> where T : struct
    {
        private readonly Action<T, bool> _handler;
        private SteamAPICall_t _call;

        private CallResult(Action<T, bool> handler)
        {
            _handler = handler;
        }

        public static CallResult<T> Create(Action<T, bool> handler)
        {
            return new CallResult<T>(handler);
        }

        /// <summary>Waits for the given call's result; an invalid (0) call never completes.</summary>
        public void Set(SteamAPICall_t call)
        {
            _call = call;
        }
    }

    public struct SteamServersConnected_t
    {
        public const int k_iCallback = 101;
    }

    public struct SteamServerConnectFailure_t
    {
        public const int k_iCallback = 102;
        public EResult m_eResult;
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public EResult m_eResult;
    }

    public struct ValidateAuthTicketResponse_t
    {
        public const int k_iCallback = 143;
        public CSteamID m_SteamID;
        public EAuthSessionResponse m_eAuthSessionResponse;
        public CSteamID m_OwnerSteamID;
    }

    public struct StoreAuthURLResponse_t
    {
        public const int k_iCallback = 165;
        public string m_szURL;
    }

    public struct GameOverlayActivated_t
    {
        public const int k_iCallback = 331;
        /// <summary>Nonzero while the overlay is open.</summary>
        public byte m_bActive;
    }

    public struct UserStatsReceived_t
    {
        public const int k_iCallback = 1101;
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserAchievementStored_t
    {
        public const int k_iCallback = 1103;
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct LeaderboardFindResult_t
    {
        public const int k_iCallback = 1104;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        /// <summary>Nonzero when the board was found.</summary>
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public const int k_iCallback = 1106;
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
        public int m_nGlobalRankPrevious;
    }
}
