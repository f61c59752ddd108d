/*
 * Shows a quest's rewards in a popup and claims them when the player confirms. Show opens the
 * popup through PopUpController and calls Init. Init fills two areas: countable entities, with
 * surprises taken out, go into a storage view. Identifiable cards go into a grid, together with
 * extra reward items for an achievement, a premium service, an asteroid base and one item per
 * surprise. Each area is centred when it holds few items; otherwise its draggable panel is reset
 * so it can scroll. Panels stay nearly transparent for a short delay while the layout settles, and
 * the OK button closes the popup and sends the claim request.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Quests;
using AstroLords.Shop;
using UnityEngine;

/// <summary>Popup that shows reward info.</summary>
public class QuestRewardInfoPopup : MonoBehaviour
{
    /// <summary>Max countables to present center.</summary>
    [SerializeField]
    private int _maxCountablesToCenter = 6;

    /// <summary>Centering countables</summary>
    [SerializeField]
    private CenterGameObject _centeringCountables;

    /// <summary>Storage view for countables.</summary>
    [SerializeField]
    private StorageView _coutablesView;

    /// <summary>Countables parent transform.</summary>
    [SerializeField]
    private GameObject _countablesParent;

    /// <summary>Countables draggable panel.</summary>
    [SerializeField]
    private UIDraggablePanel _countablesPanel;

    /// <summary>All identifiable like reward, premium service.</summary>
    [SerializeField]
    private UIGrid _identifiablesGrid;

    /// <summary>Reward from identifiables .</summary>
    [SerializeField]
    private CardHolderView _identifiablesView;

    /// <summary>Prefab for reward element.</summary>
    [SerializeField]
    private RewardItemView _rewardPrefab;

    /// <summary>List of shown rewards.</summary>
    private List<RewardItemView> _shownRewards = new List<RewardItemView>();

    /// <summary>Max identifiables to present center.</summary>
    [SerializeField]
    private int _maxIdentifiablesToCenter = 5;

    /// <summary>Centering identifiables.</summary>
    [SerializeField]
    private CenterGameObject _centeringIdentifiables;

    /// <summary>Parent for identifiables.</summary>
    [SerializeField]
    private GameObject _identifiablesParent;

    /// <summary>Identifiables draggable panel.</summary>
    [SerializeField]
    private UIDraggablePanel _identifiablesPanel;

    /// <summary>Centering general reward holder.</summary>
    [SerializeField]
    private CenterGameObject _centeringGeneral;

    /// <summary>Advisor icon of the quest.</summary>
    [SerializeField]
    private UISprite _advisorIcon;

    /// <summary>view model.</summary>
    private QuestModel _data;

    /// <summary>Reward info.</summary>
    private QuestReward _reward;

    /// <summary>Achievements count.</summary>
    private int _achievementsCount;

    /// <summary>List of panels to refresh before popup showing.</summary>
    [SerializeField]
    private List<UIPanel> _panelsToRefresh;

    /// <summary>Break execution at show function.</summary>
    [SerializeField]
    private bool _break;

    /// <summary>Shows popup.</summary>
    /// <param name="data">Data for popup.</param>
    public static void Show(QuestModel data)
    {
        // If the opened popup has no QuestRewardInfoPopup component, GetComponent returns null and
        // the Init call below throws.
        QuestRewardInfoPopup popup = PopUpController.Instance.showPopUpWithData("EventsQuests/QuestRewardInfoPopup").GetComponent<QuestRewardInfoPopup>();
        popup.Init(data);

        // _break is an inspector switch that pauses the editor right after Init, so the filled
        // popup can be inspected.
        if (popup._break)
        {
            Debug.Break();
        }
    }

    /// <summary>Init centerings.</summary>
    private void Awake()
    {
        // Both centerings start disabled; Init turns each one back on only when its area holds few
        // enough items to centre.
        _centeringCountables.enabled = false;
        _centeringIdentifiables.enabled = false;
    }

    /// <summary>Inits popup.</summary>
    /// <param name="data">Data for promtion.</param>
    private void Init(QuestModel data)
    {
        // With null data the popup stays open but nothing in it is filled.
        if (data == null)
        {
            return;
        }

        if (_rewardPrefab != null)
        {
            // The template item is hidden so it does not show up as a reward itself.
            _rewardPrefab.gameObject.SetActive(false);
        }

        _achievementsCount = 0;
        _data = data;
        _reward = data.GetQuestRewards();
        _advisorIcon.spriteName = AtlasManager.GetAdvisorPicName(data.ViewConfig.Advisor);
        _advisorIcon.MakePixelPerfect();

        EntityContainer countables = new EntityContainer(_reward.Entities.Clone().Quantities);
        // The surprises are counted here and then set to zero in this container, so they appear as
        // separate items in the grid rather than among the countables.
        int surpriseCount = countables.GetQuantityInEntityType(EntityType.Surprise);

        countables.SetQuantityInEntityType(EntityType.Surprise, 0);
        _coutablesView.Show(null, null, false, false, WeaponCategory.NONE, ProductCategory.ALL_COUNTABLES, PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id, countables, false, false, null, true, null, false);

        _identifiablesView.SetCardsHolder(_reward.Entities.Identifiables, null, false, null, true, null);

        // Identifies.
        bool hasAchievement = !string.IsNullOrEmpty(_reward.Award);
        bool hasPremiumService = !string.IsNullOrEmpty(_reward.PremiumServiceName);
        bool hasAsteroidReward = _reward.RewardBaseType != Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.NONE;
        // Worked example: an achievement, no premium service, an asteroid base and 2 surprises
        // give 1 + 0 + 1 + 2 = 4 reward items.
        int rewardedCount = (hasAchievement ? 1 : 0) + (hasPremiumService ? 1 : 0) + (hasAsteroidReward ? 1 : 0) + surpriseCount;
        // _shownRewards must hold rewardedCount views after this call. The fill order below
        // (achievement, premium service, asteroid, surprises) must match this count, or the curr
        // index would run past the list.
        AppUtils.AdjustViewsCount(_shownRewards, _identifiablesGrid.gameObject, _rewardPrefab, rewardedCount, true, -rewardedCount);
        int curr = 0;

        if (hasAchievement)
        {
            _shownRewards[curr].ShowAchievment(_reward.Award);
            curr++;
        }

        if (hasPremiumService)
        {
            // Durable is read from the premium services config entry for this name and passed on
            // with the duration.
            bool durable = PremiumServicesConfig.Instance.Configs[_reward.PremiumServiceName].Durable;
            _shownRewards[curr].ShowPremiumService(_reward.PremiumServiceName, _reward.PremiumServiceDuration, durable);
            curr++;
        }

        if (hasAsteroidReward)
        {
            _shownRewards[curr].ShowAsteroidReward(_reward.RewardBaseType);
            curr++;
        }

        // Each surprise gets its own item with quantity 1, so 3 surprises take three slots.
        for (int i = 0; i < surpriseCount; i++)
        {
            _shownRewards[curr].ShowEnumerableReward(EntityType.Surprise, 1);
            curr++;
        }

        // show existed panels.
        if (_countablesParent != null)
        {
            // The countables area is shown only if the container still has at least one entry.
            _countablesParent.SetActive(countables.Quantities.Count > 0);
        }

        if (_identifiablesParent != null)
        {
            // The identifiables area shows if there is any card or any extra reward item; 0 cards
            // and 1 achievement still show it.
            _identifiablesParent.SetActive((_reward.Entities.Identifiables.Count + rewardedCount) > 0);
        }

        // Above _maxCountablesToCenter entries (6 by default), centering is switched off, the
        // holder goes back to the origin and the panel is reset for scrolling. With 6 or fewer
        // entries, the row is centred instead.
        if (countables.Quantities.Count > _maxCountablesToCenter)
        {
            _centeringCountables.transform.localPosition = Vector3.zero;
            _centeringCountables.enabled = false;
            _countablesPanel.ResetPosition();

            // The reset or alignment is repeated on the next frame, so it also applies to the
            // layout as it stands then.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                _countablesPanel.ResetPosition();
            });
        }
        else
        {
            _centeringCountables.enabled = true;
            _centeringCountables.StartCenterTableAlign();

            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                _centeringCountables.StartCenterTableAlign();
            });
        }

        // The grid follows the same rule, counting cards plus extra items against
        // _maxIdentifiablesToCenter (5 by default): 3 cards and 3 items give 6, so the grid
        // scrolls instead of centring.
        if (_reward.Entities.Identifiables.Count + rewardedCount > _maxIdentifiablesToCenter)
        {
            _centeringIdentifiables.transform.localPosition = Vector3.zero;
            _centeringIdentifiables.enabled = false;
            _identifiablesPanel.ResetPosition();

            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                _identifiablesPanel.ResetPosition();
            });
        }
        else
        {
            _centeringIdentifiables.enabled = true;
            _centeringIdentifiables.StartCenterTableAlign();

            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                _centeringIdentifiables.StartCenterTableAlign();
            });
        }

        // _centeringGeneral is optional and aligns the whole reward holder, now and again on the
        // next frame.
        if (_centeringGeneral != null)
        {
            _centeringGeneral.StartCenterTableAlign();

            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                _centeringGeneral.StartCenterTableAlign();
            });
        }

        // Panels are refreshed and dropped to alpha 0.01, so they are nearly invisible while the
        // layout settles. They return to full opacity after 0.2 seconds.
        foreach (UIPanel panel in _panelsToRefresh)
        {
            panel.Refresh();
            panel.alpha = 0.01f;
        }

        MonoBehaviourInstance.ExecuteAfterDelay(0.2f, () =>
        {
            foreach (UIPanel panel in _panelsToRefresh)
            {
                panel.alpha = 1f;
            }
        });
    }

    /// <summary>disable func.</summary>
    private void OnDisable()
    {
        // The panels are left nearly transparent, so the next opening also starts hidden until
        // Init's delayed restore.
        foreach (UIPanel panel in _panelsToRefresh)
        {
            panel.alpha = 0.01f;
        }
    }

    /// <summary>Called when ok button clicked.</summary>
    /// <param name="sender">Sender.</param>
    public void OkButtonClicked(GameObject sender)
    {
        TakeRewardAndClose();
    }

    /// <summary>Sends take reward request and close popup.</summary>
    private void TakeRewardAndClose()
    {
        // The popup closes before the claim is sent. The request reads _data, so this must only
        // run after Init has set it.
        PopUpController.Instance.closePopup();
        QuestsController.Instance.SendClaimRewardRequest(_data.Id);

        if (EventsQuestsView.Instance != null)
        {
            // If the events quests view is open, its back handler is run as well.
            EventsQuestsView.Instance.OnBackPressed();
        }
    }
}
