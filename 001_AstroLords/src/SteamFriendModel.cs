/*
 * A Steam friend whose app-user flag is looked up by id from SteamFriendsView instead of using the
 * constructor value, so State uses that lookup.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

public class SteamFriendModel : SocialFriendModel{
    public SteamFriendModel(
    string id,
    string name,
    bool isAppUser,
    bool isOnline,
    Texture2D avatar,
    int score,
    AuthType auth) : base(id, name, isAppUser, isOnline, avatar, score, auth) {
    }

    public override bool IsAppUser
    {
        get
        {
            return SteamFriendsView.GetIsAppUser(this.Id);
        }
    }
}
