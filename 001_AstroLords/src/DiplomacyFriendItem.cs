/*
 * A list row for one social friend. While enabled it observes the assigned SocialFriendModel and
 * redraws through UpdateData on each notification. SetFriend moves the observation to a new friend
 * and stores the invite and claim callbacks. The invite button calls FacebookController directly
 * and shows a waiting spinner until the result comes back.
 */
using UnityEngine;
using AstroLords.Quests;

public class DiplomacyFriendItem : MonoBehaviour, AstroLords.Observers.IObserver
{
    [SerializeField]
    protected UITexture _playerAvatarTexture;
    [SerializeField]
    private WaitingArrowWithBlackout _avatarWaiting;
    [SerializeField]
    protected UILabel _playerSocialName;
    [SerializeField]
    
    protected GameObject _inviteParent;
    [SerializeField]
    
    protected UILabel _rewardValueInvite;   
    [SerializeField]
    
    protected GameObject _takeRewardParent;
    [SerializeField]
    private WaitingArrowWithBlackout _takeRewardWaiting;
    [SerializeField]
    protected UILabel _rewardValueTake;
    [SerializeField]
    private WaitingArrowWithBlackout _inviteWaiting;
    [SerializeField]
    protected GameObject _inviteSentParent;

    [SerializeField]
    private GameObject _isAppUser;
    [SerializeField]
    private GameObject _isNotAppUser;

    [SerializeField]
    private GameObject _isOnline;

    [SerializeField]
    private GameObject _isOffline;

    System.Action<string> _onInvitePressed;
    System.Action<string> _onClaimPressed;

    protected SocialFriendModel _friend;

    /// <summary>
    /// Observation follows the enabled state, so a hidden row gets no updates and OnEnable catches
    /// up with a full redraw.
    /// </summary>
    protected virtual void OnDisable()
    {
        if(_friend != null)
        {
            _friend.RemoveObserver(this);
        }
    }

    protected virtual void OnEnable()
	{
        if(_friend != null)
        {
            _friend.AddObserver(this);
        }
        // The argument is ignored, and UpdateData always reads _friend.
        UpdateData(null);
	}

    /// <summary>
    /// The claim callback gets the friend's id, not the model.
    /// </summary>
    void OnTakeRewardButtonClicked(GameObject go)
    {
        if(_onClaimPressed != null)
        {
            _onClaimPressed(_friend.Id);
        }       
    }
  
    void OnInviteButtonClicked(GameObject go)
    {
        if(_friend == null)
        {
            return;
        }
        _inviteWaiting.ShowWaiting();
        // The callback can run after the row is reused or disabled, and then acts on the friend that
        // was invited.
        SocialFriendModel invitedFriend = _friend;
        FacebookController.Instance.InviteFriend(invitedFriend.Id, success => {
            _inviteWaiting.Hide();
            if(success)
            {
                invitedFriend.OnRequestSent();
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("FB_FRIEND_INVITE_FAIL");
            }
        });
    }

    public virtual void SetFriend(SocialFriendModel friend, 
        System.Action<string> onInvitePressed, 
        System.Action<string> onClaimPressed
    )
	{
        // Observers are swapped and the row redrawn only when the friend changes. The callbacks
        // are replaced on every call, even for the same friend.
        if(_friend != friend)
        {
            if(_friend != null)
            {
                _friend.RemoveObserver(this);
            }

            _friend = friend;

            if(_friend != null)
            {
                _friend.AddObserver(this);
            }
            UpdateData(_friend);
        }
        _onInvitePressed = onInvitePressed;
        _onClaimPressed = onClaimPressed;
	}

    public void OnInvitePressed()
    {
        if(_onInvitePressed != null)
        {
            _onInvitePressed(_friend.Id);
        }
    }

    /// <summary>
    /// Redraws the whole row from _friend. The three state panels are each active only for their
    /// own state, so any other state hides all three.
    /// </summary>
    public virtual void UpdateData(AstroLords.Observers.IObservable data)
	{
        if(_friend == null)
        {
            return;
        }

        _friend.UpdateRewardQuest();

        _playerSocialName.text = _friend.Name;
        _avatarWaiting.ShowWaiting();
        // The avatar spinner hides when the download reports back, whether or not it succeeded.
        PicturesDownloadManager.GetPicture(_friend.Picture, _playerAvatarTexture, success => {
            _avatarWaiting.Hide();
        });
        _takeRewardParent.SetActive(_friend.State == SocialFriendModel.StatusEnum.RewardReady);
        _inviteParent.SetActive(_friend.State == SocialFriendModel.StatusEnum.AvailableForInvite);
        _inviteSentParent.SetActive(_friend.State == SocialFriendModel.StatusEnum.InviteSent);

        // The deuterium reward of the FBInviteReward quest config is shown in both the invite and
        // the take-reward panels.
        int rewardAmount = QuestsConfig.Instance.GetConfigByName(QuestsConfig.FBInviteReward).GetQuestConstRewards().Entities.Deuterium;
        _rewardValueInvite.text = rewardAmount.ToString();
        _rewardValueTake.text = rewardAmount.ToString();

        // A friend counts as an app user when flagged so, or when a reward quest exists for them.
        bool isAppUser = (_friend.IsAppUser || _friend.RewardQuest != null);
        _isAppUser.SetActive(isAppUser);
        _isNotAppUser.SetActive(!isAppUser);

        // The online and offline markers are optional, so unassigned ones are skipped.
        if(_isOnline != null)
        {
            _isOnline.SetActive(_friend.IsOnline);
        }

        if(_isOffline != null)
        {
            _isOffline.SetActive(!_friend.IsOnline);
        }

    }
}
