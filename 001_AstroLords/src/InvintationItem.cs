/*
 * Fills one arena list row from a PresetBattleModel: the inviter name, bet, battle mode title and
 * avatar, skipping each optional view that is not assigned. Joining sends the stored battle id
 * through ArenaController and opens the battle lobby only if the join succeeds. SetInfoInRow must
 * therefore run before JoinClik.
 */
using AstroLords.Buildings.View;
using UnityEngine;
using Arena;
using AstroLords.Domain;
using Assets.Scripts.Common;
using AstroLords.UI;

/*
    MonoBehaviour which shows preset battle info
    in arena list
*/

public class InvintationItem : MonoBehaviour
	{
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private ProductInfoView _bet;
    [SerializeField]
    private UILabel _battleType;
    [SerializeField]
    private UITexture avatarIcon;
    [SerializeField]
    private AvatarView _avatarView;

    private PresetBattleModel _info;

    public void SetInfoInRow(PresetBattleModel info)
    {
        _info = info;
        _name.text = info.InviterName;

        if (_bet != null)
        {
            int value = info.Bet.ReturnQuantityIfOneKey();
            // The bet view is hidden when the single-key quantity is zero or less, but it is still
            // initialised with that type and value.
            _bet.gameObject.SetActive(value > 0);
            _bet.Init(info.Bet.ReturnQuantityTypeIfOneKey(), value);
        }
        // The title key depends on whether the battle is not against aliens, so VsAlien false
        // passes true.
        SetBattleType(info.Type, info.VsAlien == false);

        if (avatarIcon != null)
        {
            PlayerShortInfoManager.GetAvatarTextureById(info.OwnerAvatarId, avatarIcon, null);
        }

        if (_avatarView != null)
        {
            _avatarView.SetUser(info.InviterName, info.OwnerAvatarId);
        }
    }

    void SetBattleType(BattleType type, bool isAstroChoice)
    {
        _battleType.text = AstroLordsLocalization.getValue(BattleLobbyView.GetBattleModeTitleKey(type, isAstroChoice));
    }

    void SetTexture(Texture text, string awatarOwnerName)
    {
        if(avatarIcon != null)
            avatarIcon.mainTexture = text;
    }

    void JoinClik()
    {
        WaitingTimerPopup.Show();

		ArenaController.JoinBattle(_info.ExistingId, OnJoinBattle);
    }

    void OnJoinBattle(bool success)
    {
        WaitingTimerPopup.Hide();
        if (!success)
            return;
		
        BattleLobbyView.ShowFromPresetBattle();
    }
}
