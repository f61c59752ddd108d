/*
 * Supplies Steam data to the shared social friends list. This covers friend IDs in display order,
 * per-friend models with name, online state and avatar texture, invites, and a local flag for
 * friends whose reward was claimed. IDs are passed around as decimal strings of the 64-bit Steam
 * ID. They are parsed back to CSteamID wherever Steamworks is called. GetShownFriendIds builds and
 * sorts the full list, and GetFriendById builds one entry, including before an invite.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Managers;

public class SteamFriendsView : SocialFriendsView {

    private static System.Action<bool> claimRewardCompleteHandlers;

    protected override void InitSocial() {
        UpdateView();
    }

    protected override void DestroySocial() {
    }

    protected override List<string> GetShownFriendIds() {
        List<string> list = new List<string>();
        // Indexes up to the count from GetFriendsCount, which uses the same all-friends flag, so
        // each index is within that count.
        for (int i = 0; i < GetFriendsCount(); i++) {
            CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagAll);
            list.Add(friend.m_SteamID.ToString());

            string friendName = SteamFriends.GetFriendPersonaName(friend);
        }
        // Sorts friends with an available reward quest first, then online before offline, then by
        // ascending numeric Steam ID. For example, an online friend with no reward sorts after an
        // offline friend who has one.
        list.Sort((friendId1Str, friendId2Str) => {
            bool id1RewardAvailable = SocialFriendModel.GetRewardQuest(AuthType.STEAM, friendId1Str) != null;
            bool id2RewardAvailable = SocialFriendModel.GetRewardQuest(AuthType.STEAM, friendId2Str) != null;
            if (id1RewardAvailable != id2RewardAvailable) {
                if (id1RewardAvailable) {
                    return -1;
                } else {
                    return 1;
                }
            }

            CSteamID id1 = new CSteamID(ulong.Parse(friendId1Str));
            CSteamID id2 = new CSteamID(ulong.Parse(friendId2Str));

            bool id1Online = IsOnline(id1);
            bool id2Online = IsOnline(id2);
            if (id1Online == id2Online) {
                return id1.m_SteamID.CompareTo(id2.m_SteamID);
            } else {
                if (id1Online) {
                    return -1;
                } else {
                    return 1;
                }
            }
        });
        for (int i = 0; i < GetFriendsCount(); i++) {
            string friendName = SteamFriends.GetFriendPersonaName(new CSteamID(ulong.Parse(list[i])));
        }
        return list;
    }

    /// <summary>
    /// Busy and looking to trade or play count as online; any other state, such as offline or away,
    /// does not.
    /// </summary>
    private bool IsOnline(CSteamID id) {
        var state = SteamFriends.GetFriendPersonaState(id);
        return state == EPersonaState.k_EPersonaStateOnline ||
          state == EPersonaState.k_EPersonaStateBusy ||
          state == EPersonaState.k_EPersonaStateLookingToTrade ||
          state == EPersonaState.k_EPersonaStateLookingToPlay;
    }

    protected override int GetFriendsCount() {
        return SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);
    }

    protected override AuthType GetCurrSocialAuthType() {
        return AuthType.STEAM;
    }

    protected override SocialFriendModel GetFriendById(string friendId) {
        CSteamID steamId = new CSteamID(ulong.Parse(friendId));
        string name = SteamFriends.GetFriendPersonaName(steamId);
        string pictureUrl = string.Empty;
        bool isOnline = IsOnline(steamId);
        // Returns a Steam image handle, which GetSteamPlayerAvatar turns into a texture.
        int pictureParam = SteamFriends.GetMediumFriendAvatar(steamId);
        bool isAppUser = GetIsAppUser(friendId);
        return new SteamFriendModel(friendId, name, isAppUser, isOnline, GetSteamPlayerAvatar(pictureParam), -1, AuthType.STEAM);
    }

    private Texture2D GetSteamPlayerAvatar(int avatarId) {
        uint imageWidth, imageHeight;
        SteamUtils.GetImageSize(avatarId, out imageWidth, out imageHeight);
        byte[] image = new byte[imageWidth * imageHeight * 4 * 2];
        bool imageGot = SteamUtils.GetImageRGBA(avatarId, image, image.Length);
        Texture2D texture = new Texture2D((int)imageWidth, (int)imageHeight, TextureFormat.RGBA32, false);
        Color[] colorArray = new Color[imageWidth * imageHeight];
        for (int x = 0; x < imageWidth; x++) {
            for (int y = 0; y < imageHeight; y++) {
                // Source bytes are packed RGBA in row-major order, so pixel (x, y) starts at byte
                // (y * width + x) * 4.
                int i = (int)(y * imageWidth + x);
                float r = (image[i * 4 + 0]) / 255.0f;
                float g = (image[i * 4 + 1]) / 255.0f;
                float b = (image[i * 4 + 2]) / 255.0f;
                float a = (image[i * 4 + 3]) / 255.0f;
                // Moves source row y to row height - 1 - y, because Texture2D.SetPixels fills from
                // the bottom row up. In a 64-pixel-high avatar, row 0 lands in row 63.
                colorArray[(imageHeight - y - 1) * imageWidth + x] = new Color(r, g, b, a);
            }
        }
        texture.SetPixels(colorArray);
        // Apply uploads the changed pixels to the GPU; without it, the texture would not show the
        // avatar.
        texture.Apply();
        return texture;
    }

    protected override void OnInvitePressed(string friendId) {
        SocialFriendModel friendModel = GetFriendById(friendId);
        // Only online friends are invited, and others get an alert instead. The invite result
        // arrives later through the callback, which shows a success or failure alert.
        if (friendModel.IsOnline){
            SteamController.InvitePlayer(friendId, (success) => {
                if (success) {
                    PopUpController.Instance.showAlertWithMessageKey("STEAM_FRIEND_INVITED");
                } else {
                    PopUpController.Instance.showAlertWithMessageKey("STEAM_FRIEND_NOT_INVITED");
                }
            });
        } else {
          PopUpController.Instance.showAlertWithMessageKey("STEAM_FRIEND_INVITE_ONLY_ONLINE");
        }
    }

    protected override void Claim(string friendId) {
        base.Claim(friendId);
        // Runs after the base claim so that later GetIsAppUser calls for this friend return true.
        SetIsAppUser(friendId);
    }

    private static string GetPrefKeyForAppUser(string friendId) {
        // Keys each friend by the hash code of the ID string.
        return "SteamFriend_" + friendId.GetHashCode();
    }

    public static bool GetIsAppUser(string friendId) {
        // A missing key reads as 0, so a friend never claimed reports false.
        return PlayerPrefs.GetInt(GetPrefKeyForAppUser(friendId)) == 1;
    }

    private void SetIsAppUser(string friendId) {
        PlayerPrefs.SetInt(GetPrefKeyForAppUser(friendId), 1);
    }
}
