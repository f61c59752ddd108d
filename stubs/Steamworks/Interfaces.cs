// Stand-in for the Steamworks wrapper: the static interfaces that SteamController and
// SteamFriendsView call. There is no Steam client on this machine: InteropHelp reports it missing,
// and every call answers as a client that is not running would leave things: no user, no friends,
// no DLC, no achievement set, no overlay, invalid handles.
using System;

namespace Steamworks
{
    public static class InteropHelp
    {
        /// <summary>Throws, as the Steam client is not available.</summary>
        public static void TestIfAvailableClient()
        {
            throw new InvalidOperationException("Steamworks is not initialized: no Steam client is running.");
        }
    }

    public static class SteamUser
    {
        /// <summary>Writes no ticket (pcbTicket = 0) and returns the invalid handle.</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return new HAuthTicket(0);
        }

        /// <summary>No user is logged in: id 0.</summary>
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }

        /// <summary>The call is not made: the invalid handle.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            return new SteamAPICall_t(0);
        }

        /// <summary>The call is not made: the invalid handle.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            return new SteamAPICall_t(0);
        }
    }

    public static class SteamFriends
    {
        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return 0;
        }

        /// <summary>There are no friends to index: id 0.</summary>
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return new CSteamID(0);
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return string.Empty;
        }

        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend)
        {
            return EPersonaState.k_EPersonaStateOffline;
        }

        /// <summary>No avatar: image handle 0.</summary>
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
        {
            return 0;
        }

        public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString)
        {
            return false;
        }

        /// <summary>No overlay opens, so GameOverlayActivated_t never comes.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }
    }

    public static class SteamUtils
    {
        /// <summary>No image behind any handle: 0 x 0.</summary>
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }
    }

    public static class SteamApps
    {
        public static int GetDLCCount()
        {
            return 0;
        }

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = new AppId_t(0);
            pbAvailable = false;
            pchName = string.Empty;
            return false;
        }

        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return false;
        }
    }
}
