/*
 * Shows the science tree popup: every science as an item laid out from config coordinates, the
 * links between items, the science being studied now with its progress, and a research queue panel
 * that slides open and closed. All data is read from the ScienceService storage. While the popup
 * is enabled it observes ScienceService, and every notification rebuilds the whole view through
 * UpdateView. Update refreshes only the timing of the current research on each frame. Show opens
 * the prefab through PopUpController and then depends on the static Instance, set in Awake, to
 * reset the queue panel to closed.
 */
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using static Assets.Scripts.Base.Logic.BaseModel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScienceViewPopup : MonoBehaviour, IObserver
{
    [SerializeField] UIDraggablePanel _draggablePanel;
    [SerializeField] GameObject _itemsParent;
    [SerializeField] ScienceItemView _itemPrefab;
    //Learned right now science
    [SerializeField] ScienceItemView _learnedScienceView;
    [SerializeField] ScienceLinkView _linkPrefab;

    [SerializeField] GameObject _premiumNotEnabledParent;

    [SerializeField] GameObject _emptyQueueParent;
    [SerializeField] GameObject _notEmptyQueueParent;

    [SerializeField] UILabel _totalResearchSpeed;

    /// <summary>
    /// These are pools of views that AppUtils.AdjustViewsCount resizes; the loops below index them
    /// up to the count they request.
    /// </summary>
    List<ScienceItemView> _shownItems = new List<ScienceItemView>();
    List<ScienceLinkView> _shownLinks = new List<ScienceLinkView>();


    /// <summary>
    /// Config positions are grid units that GetScienceScreenPos maps to local positions, so (2, 1)
    /// becomes (100 + 360, -70 - 130) = (460, -200); the negative y scale places higher config rows
    /// further down.
    /// </summary>
    [SerializeField] Vector3 _positionShift = new Vector3(100, -70, 0);
    [SerializeField] Vector3 _positionScale = new Vector3(180, -130, 0);


    [SerializeField] TweenPosition _queueTweenPosition;
    [SerializeField] GameObject _queueOpened;
    [SerializeField] GameObject _queueClosed;
    [SerializeField] UILabel _totalResearchSpeed2;
    [SerializeField] UISlider _researchProgress;
    [SerializeField] UILabel _researchProgressPercents;
    [SerializeField] UILabel _researchedScienceName;
    [SerializeField] UILabel _remainingTime;
    [SerializeField] UILabel _endDateTime;

    [SerializeField] UITable _queueItemsParent;
    [SerializeField] GameObject _queueNoItemsParent;
    [SerializeField] List<GameObject> _queueIcons;

    [SerializeField] GameObject _boostButtonParent;
    [SerializeField] GameObject _boostedParent;


    /// <summary>
    /// Tracks whether the queue panel is slid open; InitQueuePanel sets it back to false each time
    /// the popup is shown.
    /// </summary>
    bool _queueShown;

    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }

    /// <summary>
    /// Passing false does nothing, and UpdateView, the only caller here, always passes true, so
    /// every update rebuilds all items.
    /// </summary>
    void UpdateTab(bool force)
    {
        if (!force)
        {
            return;
        }

        var allScience = BaseService<ScienceService>.instance.Storage.allSciences;
        // The template view is hidden so it does not show up as an extra item next to the copies.
        _itemPrefab.gameObject.SetActive(false);
        AppUtils.AdjustViewsCount(_shownItems, _itemsParent, _itemPrefab, allScience.Count);

        for (int i = 0; i < allScience.Count; ++i)
        {
            _shownItems[i].Show(allScience[i]);
        }
        // Links are rebuilt after the items and use the same coordinate mapping, so they line up
        // with the item positions.
        UpdateLinks();
    }

    void UpdateLinks()
    {
        _linkPrefab.gameObject.SetActive(false);
        // LinkStarts and LinkEnds are parallel lists: pair i draws link i, so LinkEnds needs at
        // least as many entries as LinkStarts.
        AppUtils.AdjustViewsCount(_shownLinks, _itemsParent, _linkPrefab, SciencesVisualizationConfig.Instance.LinkStarts.Count);
        for (int i = 0; i < SciencesVisualizationConfig.Instance.LinkStarts.Count; ++i)
        {
            Vector2 pointA = GetScienceScreenPos(SciencesVisualizationConfig.Instance.LinkStarts[i]);
            Vector2 pointB = GetScienceScreenPos(SciencesVisualizationConfig.Instance.LinkEnds[i]);
            _shownLinks[i].Show(pointA, pointB);
        }
    }

    /// <summary>
    /// Returns z = 0; UpdateLinks stores the result in a Vector2 and only x and y are kept.
    /// </summary>
    public Vector3 GetScienceScreenPos(Vector3 posFromConfig)
    {
        return _positionShift + new Vector3(_positionScale.x * posFromConfig.x, _positionScale.y * posFromConfig.y, 0);
    }

    public static ScienceViewPopup Instance { get; private set; }

    /// <summary>
    /// showPopUp has to bring the popup up so that its Awake sets Instance before InitView is
    /// called on it.
    /// </summary>
    public static void Show()
    {
        PopUpController.Instance.showPopUp("Science/SciencePopup");
        Instance.InitView();
    }

    void InitView()
    {
        InitQueuePanel();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    void OnEnable()
    {
        // The view is refreshed before subscribing so it is current at once, and OnDisable
        // unsubscribes so a hidden popup gets no further updates.
        UpdateView();
        ScienceService.AddObserver(this);

    }

    void OnDisable()
    {
        ScienceService.RemoveObserver(this);
    }

    void Awake()
    {
        Instance = this;
    }


    void OnDestroy()
    {
        // Clearing Instance here makes Show's use of Instance depend on the popup being opened
        // again first.
        Instance = null;
    }

    public void UpdateView()
    {
        UpdateTab(true);
        UpdateProgressAndQueue();
    }

    void Update()
    {
        UpdateCurrScienceTime();
    }

    public int GetIndInQueue(ScienceItemView item)
    {
        // Returns -1 for any view that is not a queued item, such as the tree items or the current
        // research view, because IndexOf returns -1 when nothing matches.
        return _shownQueuedItems.IndexOf(item);
    }

    #region Queue

    void InitQueuePanel()
    {
        _queueShown = false;

        if (_queueTweenPosition != null)
        {
            // Jumps straight to the tween's start position without animating, so the panel always
            // opens closed whatever state it was left in.
            _queueTweenPosition.transform.localPosition = _queueTweenPosition.from;
        }

        if (_queueClosed != null)
        {
            _queueClosed.SetActive(true);
        }

        if (_queueOpened != null)
        {
            _queueOpened.SetActive(false);
        }

        if (_premiumNotEnabledParent != null)
        {
            // The premium hint is shown when no premium account or subscription service exists or
            // when it exists but is inactive.
            _premiumNotEnabledParent.SetActive(PremiumServices.GetPremiumAccountOrSubscriptionService() == null || !PremiumServices.GetPremiumAccountOrSubscriptionService().Active);
        }

    }

    public void OnShowHideQueuePressed()
    {
        _queueShown = !_queueShown;
        if (_queueTweenPosition != null)
        {
            // Playing forward moves the panel toward the opened position, and playing in reverse
            // moves it back toward the tween's start.
            _queueTweenPosition.Play(_queueShown);
        }
        if (_queueClosed != null)
        {
            _queueClosed.SetActive(!_queueShown);
        }
        if (_queueOpened != null)
        {
            _queueOpened.SetActive(_queueShown);
        }
    }

    List<ScienceItemView> _shownQueuedItems = new List<ScienceItemView>();

    void UpdateProgressAndQueue()
    {
        // Research counts as active only when a studied science exists, whatever the queue holds.
        bool researching = BaseService<ScienceService>.instance.Storage.studiedScience != null;

        if (_emptyQueueParent != null)
        {
            _emptyQueueParent.SetActive(!researching);
        }
        if (_notEmptyQueueParent != null)
        {
            _notEmptyQueueParent.SetActive(researching);
        }

        // The rate is rounded to whole points, for example 12.6 becomes "13", and the same text
        // goes to both labels.
        string researchSpeed = Mathf.RoundToInt(BaseService<ScienceService>.instance.ResearchPoinsGeneration).ToString();
        if (_totalResearchSpeed != null)
        {
            _totalResearchSpeed.text = researchSpeed;
        }
        if (_totalResearchSpeed2 != null)
        {
            _totalResearchSpeed2.text = researchSpeed;
        }

        if (_learnedScienceView != null)
        {
            _learnedScienceView.gameObject.SetActive(researching);
            if (researching)
            {
                // The index -1 and the true flag mark this as the current research view; queued
                // views pass their position and false.
                _learnedScienceView.Show(BaseService<ScienceService>.instance.Storage.studiedScience, -1, true);
            }
        }

        if (researching)
        {
            UpdateCurrScienceTime();
        }

        // Icons work as slot indicators: with 2 queued sciences and 5 icons, only icons 0 and 1
        // are active.
        for (int i = 0; i < _queueIcons.Count; ++i)
        {
            _queueIcons[i].gameObject.SetActive((i < BaseService<ScienceService>.instance.Storage.studiedQueue.Count));
        }

        AppUtils.AdjustViewsCount(_shownQueuedItems, _queueItemsParent.gameObject, _itemPrefab, BaseService<ScienceService>.instance.Storage.studiedQueue.Count);
        for (int i = 0; i < BaseService<ScienceService>.instance.Storage.studiedQueue.Count; ++i)
        {
            _shownQueuedItems[i].Show(BaseService<ScienceService>.instance.Storage.studiedQueue[i].science, i, false);
        }

        // The table is repositioned after a short delay, once the queued views above have been
        // added or hidden.
        MonoBehaviourInstance.RepositionAfterSmallDelay(_queueItemsParent);

        if (_queueNoItemsParent != null)
        {
            _queueNoItemsParent.SetActive(BaseService<ScienceService>.instance.Storage.studiedQueue.Count == 0);
        }

        // The buy button appears only when no acceleration service exists for the shown base, and
        // the boosted marker needs one that is active; a service that exists but is inactive hides
        // both.
        BaseRelatedPremiumService boostService = PremiumServices.GetServiceForBase(PremiumServicesConfig.AccelerateScienceServiceName, BaseView2.ShownBaseId);
        _boostButtonParent.SetActive(boostService == null);
        _boostedParent.SetActive(boostService != null && boostService.Active);
    }

    void UpdateCurrScienceTime()
    {
        if (BaseService<ScienceService>.instance.Storage.studiedScience == null)
        {
            return;
        }

        // LearningProgress goes straight into the slider, so it is read as a 0 to 1 fraction.
        float percents = (float)BaseService<ScienceService>.instance.Storage.studiedScience.LearningProgress;
        _researchProgress.sliderValue = percents;
        _researchProgressPercents.text = BaseService<ScienceService>.instance.Storage.studiedScience.ShownDetailedProgress;

        if (_researchedScienceName != null)
        {
            // The next level is shown, so level 3 appears as 4, inside an NGUI colour tag.
            _researchedScienceName.text = string.Format("{0}  [FF9900]{1}[-]", BaseService<ScienceService>.instance.Storage.studiedScience.getLocalizedTitle, BaseService<ScienceService>.instance.Storage.studiedScience.level + 1);
        }

        if (_remainingTime != null)
        {
            _remainingTime.text = ((long)BaseService<ScienceService>.instance.Storage.studiedScience.leftTime).ToDayHourMinutesSecondsString();
        }

        if (_endDateTime != null)
        {
            // leftTime is treated as milliseconds, so the end time is the shown game time plus the
            // remaining research time.
            var endTime = AppGlobalVariables.ShownTime.AddMilliseconds(BaseService<ScienceService>.instance.Storage.studiedScience.leftTime);
            // The escaped slashes print a literal '/' whatever date separator the current culture
            // uses.
            _endDateTime.text = endTime.ToString(@"dd\/MM\/yyyy HH:mm");
        }
    }

    public void OnBuyScienceAcceleratePressed()
    {
        PremiumServicesView.ShowBuyServiceProposition(null, PremiumServicesConfig.AccelerateScienceServiceName);
    }

    public void OnBuyPremiumPressed()
    {
        PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("SCIENCE_QUEUE_BUY_PREM_ACCOUNT_DESCRIPTION"), null);
    }

    public void OnInfoPressed()
    {
        // Each base adds its own generation buff, with a description naming that base, so the
        // popup lists the sources one by one.
        var buffs = new Dictionary<BuffableNumber, string>();
        string formula = string.Empty;
        for (int i = 0; i < BaseView2.ShownPlayer.BasesCount; ++i)
        {
            IReadonlyBaseModel baseModel = BaseView2.ShownPlayer.GetBaseModel(BaseView2.ShownPlayer.GetBaseIdByIndex(i));

            // With more than one base a sum is built, for example generations 10 and 15 give "10 +
            // 15"; it is then prefixed and ends with " = " and the player's total generation.
            if (BaseView2.ShownPlayer.BasesCount > 1)
            {
                if (i > 0)
                    formula += " + ";
                formula += baseModel.ScienceGeneration.ToString();
            }

            string desc = AstroLordsLocalization.getValue("SCIENCE_GENERATION_ON") + " " + baseModel.Name;

            buffs.Add((BuffableNumber)baseModel.ScienceGenerationBuffClone, desc);
        }

        if (BaseView2.ShownPlayer.BasesCount > 1)
        {
            formula = AstroLordsLocalization.getValue("TOTAL_SCIENCE_GENERATION_FORMULA") + " " + formula;
            formula += " = ";
            formula += BaseView2.ShownPlayer.ResearchPoinsGeneration.ToString();
        }
        else
        {
            // With a single base the formula is left empty and only the buff breakdown is shown.
            formula = string.Empty;
        }

        BuffablePopup.Show(AstroLordsLocalization.getValue("ALL_SCIENCE"), formula, buffs, true);
    }

    #endregion

}
