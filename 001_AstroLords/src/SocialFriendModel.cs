/*
 * Models one social-network friend and derives a display state from three facts: whether a
 * completed invite-reward quest exists for them, whether they use the app, and whether an invite
 * was sent. Construction stores the fields, searches the active quests for that reward quest and
 * computes the state. OnRequestSent and UpdateRewardQuest recompute the state later, and only
 * OnRequestSent notifies observers.
 */
using AstroLords.Observers;
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System.Linq;

public class SocialFriendModel : Observable
{
    public readonly string Id;
    public readonly string Name;
    /// <summary>
    /// Virtual so a subclass can compute it. UpdateState reads this property rather than a field,
    /// so an override also drives the derived State.
    /// </summary>
    public virtual bool IsAppUser { get; private set; }
    public readonly bool IsOnline;
    public readonly string Picture;
    public readonly int Score;
    public QuestModel RewardQuest { get; private set; }
    public SocialFriendModel.StatusEnum State { get; private set; }

    /// <summary>
    /// Checks run in priority order. A ready reward beats app-user status, which beats a sent
    /// invite. For example, an app user with a completed reward quest shows RewardReady, not
    /// IsAppUser.
    /// </summary>
    private void UpdateState()
    {
        if (RewardQuest != null)
        {
            State = SocialFriendModel.StatusEnum.RewardReady;
        }
        else if (IsAppUser)
        {
            State = SocialFriendModel.StatusEnum.IsAppUser;
        }
        else if(_requestSent)
        {
            State = SocialFriendModel.StatusEnum.InviteSent;
        }
        else
        {
            State = SocialFriendModel.StatusEnum.AvailableForInvite;
        }
    }

    public void UpdateRewardQuest()
    {
        RewardQuest = GetRewardQuest(_auth, Id);
        UpdateState();
    }

    /// <summary>
    /// Returns the first active quest with the invite-award name whose "type" cell equals the auth
    /// value and whose "id" cell text equals the friend id, and only if its status is Completed.
    /// Otherwise it returns null.
    /// </summary>
    public static QuestModel GetRewardQuest(AuthType auth, string id)
    {
        foreach (QuestModel q in QuestsModel.Instance.ActiveQuests)
        {
            if (q.Name == "EXTERNAL_INVITE_AWARD" &&
                q.GetIntCellData("type") == (int)auth &&
                q.DataCells != null && q.DataCells["id"].ToString() == id &&
                q.Status == QuestStatus.Completed)
            {
                return q;
            }
        }

        return null;
    }

    /// <summary>
    /// Both constructors start this as false, and only OnRequestSent sets it. So InviteSent appears
    /// only after an invite within this object's lifetime.
    /// </summary>
    private bool _requestSent;

    public void OnRequestSent()
    {
        _requestSent = true;
        UpdateState();
        NotifyObservers();
    }

    public enum StatusEnum
    {
        RewardReady,
        AvailableForInvite,
        InviteSent,
        IsAppUser,
    }

    /// <summary>
    /// This URL-picture variant leaves Avatar null.
    /// </summary>
    public SocialFriendModel(string id, string name, bool isAppUser, bool isOnline, string picture, int score, AuthType auth)
    {
        if (name.Contains("Starbase"))
        {
            Debug.Log("hi");
        }

        this.Id = id;
        this.Name = name;
        this.IsAppUser = isAppUser;
        this.IsOnline = isOnline;
        this.Picture = picture;
        this.Score = score;
        this._requestSent = false;
        this._auth = auth;
        this.UpdateRewardQuest();
        this.UpdateState();
    }

    public readonly Texture2D Avatar;
    private readonly AuthType _auth;

    /// <summary>
    /// This texture variant leaves Picture null.
    /// </summary>
    public SocialFriendModel(
        string id,
        string name,
        bool isAppUser,
        bool isOnline,
        Texture2D avatar,
        int score,
        AuthType auth)
    {
        this.Id = id;
        this.Name = name;
        this.IsAppUser = isAppUser;
        this.IsOnline = isOnline;
        this.Avatar = avatar;
        this.Score = score;
        this._requestSent = false;
        this._auth = auth;

        this.UpdateRewardQuest();
        this.UpdateState();
    }

}
