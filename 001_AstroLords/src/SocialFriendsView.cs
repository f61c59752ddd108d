/*
 * Base for a scrollable friends list in which subclasses supply the social-network setup, the
 * friend lookup, the friend count and the invite handling. Enabling the view shows the no-friends
 * tip when the count is zero, and disabling it destroys the spawned rows. Each frame a shared
 * endless-scroll helper fills rows from the Facebook model's friends list and wires each row's
 * invite and claim callbacks. Claiming sends a reward request for the friend's completed invite
 * quest.
 */
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Managers;
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public abstract class SocialFriendsView : MonoBehaviour, IObserver
{
    [SerializeField]
    private UIGrid _itemsGrid;
    [SerializeField]
    private UIDraggablePanel _itemsPanel;
    [SerializeField]
    private GameObject _noFriendsTip;
    [SerializeField]
    private DiplomacyFriendItem _itemPrefab;
    [SerializeField]
    private int _pageSize = 10;
    protected abstract void InitSocial();
    protected abstract void DestroySocial();
    protected abstract List<string> GetShownFriendIds();
    protected abstract int GetFriendsCount();
    protected abstract AuthType GetCurrSocialAuthType();
    protected abstract SocialFriendModel GetFriendById(string friendId);

    private List<DiplomacyFriendItem> _shownFriends = new List<DiplomacyFriendItem>();
    private int _currOffset = 0;

    void Start()
    {
        // The prefab is only a template to copy, so it is hidden to keep it from showing as a row.
        _itemPrefab.gameObject.SetActive(false);
        InitSocial();
    }

    void OnEnable()
    {
        UpdateData(null);
    }

    protected virtual void OnDisable()
    {
        ClearItems();
    }

    void OnDestroy()
    {
        DestroySocial();
    }

    private void ClearItems()
    {
        foreach (DiplomacyFriendItem item in _shownFriends)
        {
            // Rows are destroyed immediately and then the list is cleared, so the next enable
            // starts without stale items.
            NGUITools.DestroyImmediate(item.gameObject);
        }
        _shownFriends.Clear();
    }

    [SerializeField]
    private UISprite _startScrollHlp;
    [SerializeField]
    private UISprite _endScrollHlp;

    public void UpdateData(IObservable data)
    {
        UpdateView();
    }

    protected void UpdateView()
    {
        Debug.Log("SocialFriendsView.UpdateView called");
        GameObjectUtils.setActive(_noFriendsTip, GetFriendsCount() == 0);
    }

    void Update()
    {
          // This runs every frame. _currOffset is passed by ref so the helper can keep its scroll
          // position between frames.
          AppUtils.UpdateEndlessScroll(FacebookModel.Instance._friendsList, _shownFriends, (model, view) =>
          {
              view.SetFriend(model, OnInvitePressed, OnClaimPressed);
          }, _itemPrefab, _itemsPanel, _itemsGrid, ref _currOffset, _pageSize, false, false);
    }

    protected abstract void OnInvitePressed(String friendId);

    public void OnClaimPressed(string friendId)
    {
        Claim(friendId);
    }

    protected virtual void Claim(string friendId)
    {
        // GetFriendById must return a model here. The claim is skipped when that friend has no
        // completed reward quest.
        QuestModel reward = GetFriendById(friendId).RewardQuest;
        if (reward == null) return;
        QuestsController.Instance.SendClaimRewardRequest(reward.Id, null);
    }
}
