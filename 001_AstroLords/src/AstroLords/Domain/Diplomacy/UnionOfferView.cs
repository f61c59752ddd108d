/*
 * Unity component that shows one alliance offer and sends the player's answer. Init must run
 * first: it stores the model that the button handlers read later, fills the name and avatar, shows
 * either the offer-to-me or the my-offer parent, and sets a localized description. Each handler
 * shows its own waiting overlay and passes that overlay's Hide as the completion callback of the
 * DiplomacyService request, so the overlay stays up until the request returns.
 */
using System.Linq;
using AstroLords.Base;
using AstroLordsGUI;
using AstroLords.Localisation;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using AstroLords.Player;

namespace AstroLords.Domain.Diplomacy
{
    public class UnionOfferView: MonoBehaviour
    {
        [SerializeField] private UILabel _description;
        [SerializeField] private UILabel _username;
        [SerializeField] private GameObject _offerToMeParent;
        [SerializeField] private GameObject _myOfferParent;
        [SerializeField] private AvatarView _avatar;
        [SerializeField] private WaitingArrowWithBlackout _acceptWaiting;
        [SerializeField] private WaitingArrowWithBlackout _denyWaiting;
        [SerializeField] private WaitingArrowWithBlackout _cancelWaiting;
       
        private UnionOfferInfo _model;
        public void Init(UnionOfferInfo model)
        {
            _model = model;
            _username.text = model.Username;
            _avatar.SetUser(model.Username, null);

            // Either parent object may be left unassigned in the prefab, so each one is toggled
            // only when it is set.
            if(_offerToMeParent!= null)
                _offerToMeParent.SetActive(model.OfferToMe);
            if(_myOfferParent != null)
                _myOfferParent.SetActive(!model.OfferToMe);

            string offerDescriptionLocalizationKey = model.OfferToMe ? "DIPLOMACY_ALLIANCE_PROPOSED_TO_YOU" : "DIPLOMACY_YOU_PROPOSED_ALLIANCE";
            string description = AstroLordsLocalization.getValue(offerDescriptionLocalizationKey);
            // The username is inserted only when the localized text has a {0} placeholder.
            // Otherwise the text is shown as it is.
            if(description.Contains("{0}")) {
                _description.text = string.Format(description, model.Username);
            } else {
                _description.text = description;
            }

        }
        public void OnCancelOfferPressed()
        {
            _cancelWaiting.ShowWaiting();
            DiplomacyService.instance.UnionCancelOffer(_model.Username, _cancelWaiting.Hide);
        }
        
        /// <summary>
        /// Accept and decline both send UnionRespondToOffer and differ only in the flag and in
        /// which overlay they use.
        /// </summary>
        private void OnAcceptPressed()
        {
            _acceptWaiting.ShowWaiting();
            DiplomacyService.instance.UnionRespondToOffer(_model.Username, true, _acceptWaiting.Hide);
        }

        private void OnDeclinePressed()
        {
            _denyWaiting.ShowWaiting();
            DiplomacyService.instance.UnionRespondToOffer(_model.Username, false, _denyWaiting.Hide);
        }
    }
}
