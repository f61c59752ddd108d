// Stand-in for the Steamworks wrapper: ids, handles and enums that SteamController and
// SteamFriendsView use. Plain values; no Steam client is reached.
namespace Steamworks
{
    /// <summary>A Steam account id; 0 is no account.</summary>
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    /// <summary>An application (or DLC) id.</summary>
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint id)
        {
            m_AppId = id;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    /// <summary>Handle of an auth session ticket; 0 is invalid.</summary>
    public struct HAuthTicket
    {
        public uint m_HAuthTicket;

        public HAuthTicket(uint handle)
        {
            m_HAuthTicket = handle;
        }

        public override string ToString()
        {
            return m_HAuthTicket.ToString();
        }
    }

    /// <summary>Handle of an asynchronous call; 0 is invalid (the call was not made).</summary>
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong handle)
        {
            m_SteamAPICall = handle;
        }

        public override string ToString()
        {
            return m_SteamAPICall.ToString();
        }
    }

    /// <summary>Handle of a leaderboard.</summary>
    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public override string ToString()
        {
            return m_SteamLeaderboard.ToString();
        }
    }

    /// <summary>Handle of a set of downloaded leaderboard entries.</summary>
    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;

        public override string ToString()
        {
            return m_SteamLeaderboardEntries.ToString();
        }
    }

    public enum EResult
    {
        k_EResultOK = 1
    }

    public enum EAuthSessionResponse
    {
        k_EAuthSessionResponseOK = 0
    }

    public enum EFriendFlags
    {
        k_EFriendFlagAll = 0xFFFF
    }

    /// <summary>A friend's presence; the stand-in reports everyone offline.</summary>
    public enum EPersonaState
    {
        k_EPersonaStateOffline = 0,
        k_EPersonaStateOnline = 1,
        k_EPersonaStateBusy = 2,
        k_EPersonaStateLookingToTrade = 5,
        k_EPersonaStateLookingToPlay = 6
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodForceUpdate = 2
    }
}
