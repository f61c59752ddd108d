using System;
using System.Collections.Generic;
using System.Linq;
using Arena;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.UI;
using Zalderex.GameServices;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Common;
using Assets.Scripts.Iap;
using Battle;
using UnityEngine;
using Arena.UI;
using GUITools;

// Battle buttons
public class ArenaButtons : MonoBehaviour, IObserver
{
    public static ArenaButtons Instance;

    [SerializeField] private BasicIconInArena _bossCardButtonPrefab;
    [SerializeField] private BattleIconInArena _BattleButtonPrefab;
    [SerializeField] private GameObject _createBattleButtonPrefab;

    private UIGrid _tableForBattleList;

    private List<BattleIconInArena> _battleIcons;

    [SerializeField] private Transform _arenaButtonsParent;
    [SerializeField] private Transform _createBattleParent;

    private Stack<Transform> _arenaButtonHelpers;

    private BasicIconInArena _addBossIcon;

    private Color CommonPortalColor = new Color(9.0f / 255.0f, 27.0f / 255.0f,
                                                          140.0f / 255.0f, 0.5f);
    private Color TritiumPortalColor = new Color(38.0f / 255.0f, 115.0f / 255.0f,
                                                          0.0f, 0.5f);

    private static string _currentPresetBattleId;

    [SerializeField]
    private UILabel _invitationsCountLabel;

    [SerializeField]
    private UIGrid _invitationGrid;

    [SerializeField]
    private GameObject _invitationsParent;

    [SerializeField]
    private InvintationItem _inviteItemPrefab;

    private List<InvintationItem> _invitesItems = new List<InvintationItem>();

    private enum BattleObjectType
    {
        Back = 0,
        Frame,
        Tymer,
        Ico,
        Label = 5
    }

    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }

    private void Awake()
    {
        Instance = this;
        _battleIcons = new List<BattleIconInArena>();
    }

    private void OnEnable()
    {
        UpdateView();
    }

    public int PeopleFightWaiting { get; private set; }
    public int PeopleOnArena { get; private set; }



    private void Start()
    {
        if(!Assets.Scripts.Client.NetworkClient.Instance.IsConnected)
        {
            Debug.Log("NO connections");
            return;
        }

        if (!AppGlobalVariables.MobileUI)
        {
            AddCreateBattleIcon(_createBattleParent);
        }
        _tableForBattleList = gameObject.GetComponent<UIGrid>();
        ArenaModel.ModelObservable.AddObserver(this);
        UpdateInvitationsView();
    }

    private void OnDestroy()
    {
        ArenaModel.ModelObservable.RemoveObserver(this);
    }

    public void OnFightButtonClick(GameObject go)
    {
        BattleLobbyView.ShowFromCreateBattle();
    }

    private void OnInvitationButton(GameObject go)
    {
        if(CheckForBusyGenerals())
        {
            PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
            return;
        }
        PopUpController.Instance.showPopUpWithData("Battle/InvitationPopup", ArenaModel.Invitations);
    }
    public void BossCardClick(GameObject go)
    {
        PopUpController.Instance.showPopUp("Arena/BossCardsPopUp");
    }

    /// <summary>
    /// Returns true when any own lord stands at the base, despite the name; callers treat true as
    /// "all generals busy" and block entry. With no lords it stays true.
    /// </summary>
    public static bool CheckForBusyGenerals()
    {
        var canFight = true;
        foreach (var lordInfo in PlayerModel.CurrPlayer.OwnLords)
        {
            if (lordInfo.position.Type == BaseLordLocation.LordsPositionType.BASE)
            {
                canFight = false;
            }
        }
        return canFight;
    }

    #region Arena buttons working
    /// <summary>
    /// Ring layout around the station centre shifted by -1000 on x. Indices 0-7 use radius 113,
    /// 8-15 radius 80, from 16 on radius 80 + 33*(index/8), e.g. index 16 gives 146, 24 gives 179.
    /// Each step turns by 45 degrees, so every eight indices wrap.
    /// </summary>
    public static Vector3 GetBattleIconPosition(int index)
    {
        var radius = index < 8 ? 113 : 80;
        if (index >= 16)
        {
            radius = 80 + 33 * (index/8);
        }
        return new Vector3(radius * Mathf.Sin((Mathf.PI / 4) * index) - 1000, 30, radius * Mathf.Cos((Mathf.PI / 4) * index));
    }

    public void EnablePortal(int index, bool isTritiy)
    {
        // Only eight portals exist around the ring, so indices outside 0-7 have no portal and are
        // ignored.
        if (index < 0 || index >= 8)
        {
            return;
        }
        ArenaStarbaseView.Instance.Portals[index].SetActive(true);
        // Tints the first renderer found, inactive ones included, because the portal was only just
        // activated.
        ArenaStarbaseView.Instance.Portals[index].GetComponentsInChildren<Renderer>(true).First().material.SetColor("_TintColor", isTritiy ? TritiumPortalColor : CommonPortalColor);
    }

    public void DisablePortal(int index)
    {
        if (index < 0 || index >= 8)
        {
            return;
        }
        ArenaStarbaseView.Instance.Portals[index].SetActive(false);
    }

    private void UpdateBattleList()
    {
        // Debug switch 18 freezes the battle list as it is.
        if (DebugPanel.GetSwitchEnabled(18))
        {
            return;
        }
        // Icon count is matched to the battle count before indexing _battleIcons in
        // ShowPresetBattle, which reads _battleIcons[index] directly.
        AppUtils.AdjustViewsCount(_battleIcons, _arenaButtonsParent.gameObject, _BattleButtonPrefab, ArenaModel.ArenaBattlesCount, false);

        SetPortalsCount(ArenaModel.ArenaBattlesCount);

        var index = 0;
        for (index = 0; index < ArenaModel.ArenaBattlesCount; index++)
        {
            ShowPresetBattle(ArenaModel.GetArenaBattle(index), _arenaButtonsParent, index);
        }

        // The boss-summon button takes the slot right after the last battle, since index equals
        // the battle count after the loop.
        if(PlayerModel.CurrPlayer.Cards.GetBosses().Count() > 0)
            AddBossSummonButtonInArenaScene(_arenaButtonsParent, index);
    }

    private void GetGeneral(GameObject go)
    {
        NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSendGetGeneralListCommand());
    }

    private void ShowPresetBattle(PresetBattleModel data, Transform parent, int index)
    {
        // Robbery and Training battles get no icon, but their pooled icon and portal slot remain
        // as set.
        if (data.Type == BattleType.Robbery || data.Type == BattleType.Training)
        {
            return;
        }
        BattleIconInArena go = _battleIcons[index];

        go.transform.localPosition = GetBattleIconPosition(index);
        go.SetData(data, index);

    }

    private void AddBossSummonButtonInArenaScene(Transform parent, int index)
    {
        // Created once and reused; later calls only move it, so the click handler is attached a
        // single time.
        if(_addBossIcon == null)
        {
            _addBossIcon = ClassUtils.Instantiate(_bossCardButtonPrefab,false) as BasicIconInArena;
            _addBossIcon.transform.parent = parent;
            _addBossIcon.transform.localScale = Vector3.one;
            _addBossIcon.gameObject.SetActive(true);
            UIEventListener.Get(_addBossIcon.gameObject).onClick += BossCardClick;
        }
        _addBossIcon.transform.localPosition = GetBattleIconPosition(index);
        _addBossIcon.SetBossCardWorldPos(index);
    }

    private void AddCreateBattleIcon(Transform parent)
    {
        var go = ClassUtils.Instantiate(_createBattleButtonPrefab, false) as GameObject;
        go.transform.parent = parent;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        UIEventListener.Get(go).onClick += OnFightButtonClick;
        go.GetComponent<BasicIconInArena>().SetCreateBattleWorldPos();
    }

    private void SetPortalsCount(int count)
    {
        var curr = 0;
        foreach(var elem in ArenaStarbaseView.Instance.Portals)
        {
            elem.SetActive(curr < count);
            curr++;
        }
    }

    public void HideBattlePreset(string battleId)
    {
        foreach (var button in _battleIcons)
        {
            if (button.BattleId == battleId)
            {
                button.gameObject.SetActive(false);
                break;
            }
        }
    }

    public static void OnSomeBattleClick(PresetBattleModel data)
    {
        // The waiting popup is shown first and must be hidden on every early return and in the
        // join response.
        WaitingTimerPopup.Show();
        // Kept static so the response callback can find which battle was joined.
        _currentPresetBattleId = data.BattleId;
        if (CheckForBusyGenerals())
        {
            WaitingTimerPopup.Hide();
            PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
            return;
        }
        // A battle with tritium in either stake or reward is checked against tritium only;
        // otherwise the credit stake is checked.
        if (data.Bet.ContainsEntityType(EntityType.Tritium) || data.Reward.ContainsEntityType(EntityType.Tritium))
        {
            if (data.Bet.Tritium > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium))
            {
                WaitingTimerPopup.Hide();
                PopUpController.Instance.showAlertWithMessageKey("{key:ARENA_NOT_ENOUCH_TRITIUM_COUNT} " + data.Bet.Tritium);
                return;
            }
        }
        else
        {
            if (data.Bet.Credits > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits))
            {
                WaitingTimerPopup.Hide();
                PopUpController.Instance.showAlertWithMessageKey("{key:ARENA_NOT_ENOUCH_CREDITS_COUNT} " + data.Bet.Credits);
                return;
            }
        }

        ArenaController.JoinBattle(data.BattleId, OnJoinBattleResponse);
    }

    private static void OnJoinBattleResponse(bool success)
    {
        WaitingTimerPopup.Hide();

        if (success)
        {
            PresetBattleModel data = null;
            // When several battles share the id, the last match wins.
            foreach (var d in ArenaModel.ArenaAccessibleBattles)
            {
                if (d.BattleId == _currentPresetBattleId)
                {
                    data = d;
                }
            }
            BattleLobbyView.ShowFromPresetBattle();
        }
    }

    private void UpdateInvitationsView()
    {
        // The prefab lives in the scene and would otherwise show as an extra row.
        _inviteItemPrefab.gameObject.SetActive(false);

        if (_invitationsParent != null)
        {
            _invitationsParent.SetActive(ArenaModel.InvitationsCount > 0);
        }
        _invitationsCountLabel.text = ArenaModel.InvitationsCount.ToString();
        _invitationsCountLabel.transform.parent.gameObject.SetActive(ArenaModel.InvitationsCount > 0);

        // Rows are matched to InvitationsCount before the loop indexes _invitesItems, so that
        // count must agree with the Invitations enumeration.
        AppUtils.AdjustViewsCount(_invitesItems, _invitationGrid.gameObject, _inviteItemPrefab, ArenaModel.InvitationsCount, true);

        var ind = 0;
        foreach (PresetBattleModel invite in ArenaModel.Invitations)
        {
            InvintationItem model = _invitesItems[ind];
            model.SetInfoInRow(invite);
            ind++;
        }

        _invitationGrid.Reposition();
    }


    private void UpdateView()
    {
        // Invitations are refreshed before battles; both run on enable and on every model
        // notification.
        UpdateInvitationsView();
        UpdateBattleList();
    }

    public void OnArenaInfoPressed()
    {
        var title = AstroLordsLocalization.getValue("ARENA_SERVER_GENERATED_BATTLE_TIP_TITLE");
        var content = AstroLordsLocalization.getValue("ARENA_SERVER_GENERATED_BATTLE_TIP");
        GeneralInfoPopup.Show(title, content, "arena-btn-l");
    }

    #endregion
}
