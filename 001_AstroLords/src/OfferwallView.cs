/*
 * Offerwall popup with three tabs that lists offer quests in an endlessly scrolling grid of
 * OfferView rows. CalcShownQuests filters the quests for a tab. UpdateView rebuilds the rows from
 * that list when the popup opens, when the tab changes and when QuestsModel notifies it, while
 * Update keeps paging rows as the panel scrolls. Every rebuild also marks unseen active offers as
 * viewed on the server.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class OfferwallView : MonoBehaviour, IObserver
{
    [SerializeField] private OfferView _itemPrefab;
    /// <summary>
    /// Number of rows passed to the endless-scroll helpers as the page size; 5 unless set in the
    /// inspector.
    /// </summary>
    [SerializeField] private int _pageSize = 5;
    [SerializeField] private UIGrid _itemsParent;
    [SerializeField] private UIDraggablePanel _panel;
    [SerializeField] private UISprite _startScrollHlp;
    [SerializeField] private UISprite _endScrollHlp;
    [SerializeField] private GameObject _noOffersParent;
    private List<OfferView> _views = new List<OfferView>();
    private List<QuestModel> _shownQuests;
    /// <summary>
    /// Scroll offset shared by reference with AppUtils; ChangeTab resets it before rebuilding.
    /// </summary>
    private int _currOffset;
    private Tabs _selectedTab;

    public static void Show()
    {
        PopUpController.Instance.showPopUp("Offerwall/OfferwallPopup");
    }

    private void Awake()
    {
        // The prefab sits in the scene as a template and is hidden so that it is not shown as a
        // row itself.
        _itemPrefab.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        QuestsModel.Instance.AddObserver(this);
        // Each opening starts on the timed tab. OnEnable runs before the first Update, so
        // _shownQuests is filled before Update reads it.
        _selectedTab = Tabs.TimedOffers;
        UpdateView();
        MonoBehaviourInstance.RepositionAfterDoubleSmallDelay(_itemsParent);
    }

    private void OnDisable()
    {
        QuestsModel.Instance.RemoveObserver(this);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void UpdateData(IObservable data)
    {
        UpdateView();
    }

    public void OnTimedOffersTabPressed()
    {
        ChangeTab(Tabs.TimedOffers);
    }

    public void OnConstantOffersTabPressed()
    {
        ChangeTab(Tabs.ConstantOffers);
    }

    public void OnClaimedOffersTabPressed()
    {
        ChangeTab(Tabs.Claimed);
    }

    private void ChangeTab(Tabs tab)
    {
        // Reselecting the current tab does nothing and keeps the scroll position.
        if (_selectedTab == tab)
        {
            return;
        }
        _selectedTab = tab;
        AppUtils.ResetEndlessScroll(_panel, ref _currOffset);
        UpdateView();
        MonoBehaviourInstance.RepositionAfterDoubleSmallDelay(_itemsParent);
    }

    private void UpdateView()
    {
        SetAllOffersViewed();
        _shownQuests = CalcShownQuests(_selectedTab);
        AppUtils.UpdateEndlessScrollItems(_shownQuests, _views,
            (QuestModel model, OfferView view) => view.Show(model),
            _itemPrefab, _panel, _itemsParent, ref _currOffset, _pageSize, true,
            _startScrollHlp, _endScrollHlp);
        if (_noOffersParent != null)
        {
            _noOffersParent.SetActive(_shownQuests.Count == 0);
        }
    }

    private void Update()
    {
        AppUtils.UpdateEndlessScroll(_shownQuests, _views,
            (QuestModel model, OfferView view) => view.Show(model),
            _itemPrefab, _panel, _itemsParent, ref _currOffset, _pageSize, true, false);
    }

    /// <summary>
    /// Used by OfferwallButton!
    /// </summary>
    public static List<QuestModel> CalcShownQuests(Tabs tab)
    {
        var result = new List<QuestModel>();
        // The Claimed tab reads archived quests; the other two tabs read active ones.
        var iter = tab == Tabs.Claimed ? QuestsModel.Instance.ArchievedQuests : QuestsModel.Instance.ActiveQuests;
        foreach (QuestModel quest in iter)
        {
            if (!ConfigOfferwall.Instance.IsOffer(quest.Name))
            {
                continue;
            }
            // Offers without localization are not listed in any tab.
            if (!quest.ViewConfig.LocalizationExists)
            {
                continue;
            }
            // The timed tab keeps time-capped quests and the constant tab keeps the rest; Claimed
            // has no case, so it keeps both kinds.
            switch (tab)
            {
                case Tabs.ConstantOffers:
                    if (quest.TimeCapped)
                    {
                        continue;
                    }
                    break;
                case Tabs.TimedOffers:
                    if (!quest.TimeCapped)
                    {
                        continue;
                    }
                    break;
            }
            result.Add(quest);
        }
        return result;
    }

    private void SetAllOffersViewed()
    {
        foreach (QuestModel quest in QuestsModel.Instance.ActiveQuests)
        {
            // This runs on every rebuild, so an offer that is still not marked Viewed is enqueued
            // again each time.
            if (quest.Viewed || !quest.IsOffer)
            {
                continue;
            }
            QuestsController.Instance.EnqueueQuestViewedRequest(quest.Id);
        }
    }

    public enum Tabs
    {
        TimedOffers,
        ConstantOffers,
        Claimed
    }
}
