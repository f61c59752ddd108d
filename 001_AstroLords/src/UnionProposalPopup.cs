/*
 * Popup that lets the player answer another player's union offer or withdraw their own. The static
 * Show opens the prefab through PopUpController and calls Init, which sets the player name and
 * direction that the buttons rely on. Yes accepts an incoming offer or cancels an outgoing one. No
 * declines an incoming offer, or for an outgoing one just closes the popup. Requests show a
 * waiting overlay and close the popup only from their completion callback.
 */
using UnityEngine;
using AstroLords.Services;
using AstroLords.Domain.Diplomacy;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Messager;

public class UnionProposalPopup : MonoBehaviour
{
    [SerializeField]
    private AvatarView _avatar;
    [SerializeField]
    private GameObject _incomingParent;
    [SerializeField]
    private GameObject _outcomingParent;
    [SerializeField]
    private WaitingArrowWithBlackout _yesWaiting;
    [SerializeField]
    private WaitingArrowWithBlackout _noWaiting;

    private string _player;
    private bool _incoming;

    public static void Show(string player, bool incoming)
    {
        var wnd = PopUpController.Instance.showPopUp("Diplomacy/UnionProposalPopup").GetComponent<UnionProposalPopup>();
        wnd.Init(player, incoming);
    }

    private void Init(string player, bool incoming)
    {
        _incoming = incoming;
        _player = player;
        _avatar.SetUser(_player);
        // Exactly one of the two panels is active, chosen by the direction flag.
        _incomingParent.SetActive(incoming);
        _outcomingParent.SetActive(!incoming);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnYesPressed()
    {
        _yesWaiting.ShowWaiting();
        if (_incoming)
        {
            DiplomacyService.instance.UnionRespondToOffer(_player, true,
                                        () =>
                                        {
                                            _yesWaiting.Hide();
                                            PopUpController.Instance.closePopup();
                                        });
        }
        else
        {
            // For an outgoing offer, yes withdraws the offer the player sent.
            DiplomacyService.instance.UnionCancelOffer(_player, 
                                        () =>
                                        {
                                            _yesWaiting.Hide();
                                            PopUpController.Instance.closePopup();
                                        });
        }
    }

    public void OnNoPressed()
    {
        if (_incoming)
        {
            _noWaiting.ShowWaiting();
            DiplomacyService.instance.UnionRespondToOffer(_player, false,
                                        () =>
                                        {
                                            _noWaiting.Hide();
                                            PopUpController.Instance.closePopup();
                                        });
        }
        else
        {
            // An outgoing offer is left untouched: no request is sent and the popup just closes.
            PopUpController.Instance.closePopup();
        }
    }
}
