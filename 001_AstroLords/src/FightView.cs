/*
 * Switches the fight scene between arena mode and battle mode, keeping its own arena root and
 * battle view in step with the matching GUI roots on FightGUIView. On Awake the mode follows
 * BattleClient.BattleEntered; later ShowArena and ShowBattle switch it on demand, first closing
 * popups and making sure the base view shows the current player. It reads FightGUIView.Instance
 * directly, so that object must be awake before this one.
 */
using UnityEngine;

public class FightView : MonoBehaviour
{
    public static FightView Instance { get; private set; }

    [SerializeField]
    private GameObject _arenaParent;
    [SerializeField]
    private Battle.BattleView _battleView;

    private void Awake()
    {
        Instance = this;

        OnGUICreated();
    }

    /// <summary>
    /// Both GUI roots are turned off first so exactly one ends up active, whichever branch runs.
    /// </summary>
    private void OnGUICreated()
    {
        FightGUIView.Instance._arenaGUIParent.SetActive(false);
        FightGUIView.Instance._battleGUIParent.gameObject.SetActive(false);

        if(BattleClient.BattleEntered)
        {
            FightGUIView.Instance._battleGUIParent.gameObject.SetActive(true);
        }
        else
        {
            FightGUIView.Instance._arenaGUIParent.SetActive(true);
        }

        _arenaParent.SetActive(! BattleClient.BattleEntered);
        _battleView.gameObject.SetActive(BattleClient.BattleEntered);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void ShowArena()
    {
        Show(true);
        //сообщение в чат канал
        ChatController.OnArenaShow();
    }

    public void ShowBattle()
    {
        Show(false);
    }

    /// <summary>
    /// True shows the arena and false the battle; in each branch the outgoing side is hidden before
    /// the incoming side is shown.
    /// </summary>
    private void Show(bool arenaOrBattle)
    {
        // Закрытие попапов -_-
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.ResetScene();
            
        // Установка на показ текущего игрока
        if(! ReferenceEquals(AstroLords.Player.BaseView2.ShownPlayer, AstroLords.Player.PlayerModel.CurrPlayer))
        {
            // If the base view shows another player, it is reset to the current player and that
            // player's first base, index 0.
            AstroLords.Player.BaseView2.SetShownPlayer(
                AstroLords.Player.PlayerModel.CurrPlayerName, 
                AstroLords.Player.PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
        }

        if(arenaOrBattle)
        {
            _battleView.Hide();
            FightGUIView.Instance._battleGUIParent.gameObject.SetActive(false);

            _arenaParent.SetActive(true);
            FightGUIView.Instance._arenaGUIParent.SetActive(true);
        }
        else
        {
            _arenaParent.SetActive(false);
            FightGUIView.Instance._arenaGUIParent.SetActive(false);

            FightGUIView.Instance._battleGUIParent.gameObject.SetActive(true);
            _battleView.Show();
        }
    }
}
