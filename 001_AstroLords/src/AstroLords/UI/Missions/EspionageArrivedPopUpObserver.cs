/*
 * Fills the pop-up shown when an espionage mission arrives. Each data change updates the target
 * button, the result icon and both avatars. Three click handlers start follow-up actions against
 * the spied destination: an attack pop-up, a pirate raid from the shown base, or a live view of
 * the enemy base with a waiting overlay.
 */
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;

namespace AstroLords.UI.Missions
{
    using UnityEngine;

    using Domain.Account;

    using Services;

    using Player;

    public class EspionageArrivedPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<EspionageMissionInfo>
    {
        [SerializeField]
        private BoxCollider _targetButton;
        [SerializeField]
        private UISprite _sprWinIcon;
        [SerializeField]
        private AvatarView _initiator;
        [SerializeField]
        private AvatarView _target;
        [SerializeField]
        private WaitingArrowWithBlackout _watchBaseWaiting;

        protected override void DataHasChanged(string key, EspionageMissionInfo data)
        {
            // The base call runs first so the observer's stored data (read back through GetData
            // below) matches the mission being drawn.
            base.DataHasChanged(key, data);

            SetValueToListener(data, gameObject);

            // The collider is switched off for non-user destinations, so clicks on the target only
            // go through when the spied player is a real user.
            _targetButton.enabled = data.destination.playerType == PlayerType.USER;

            if ((null != _sprWinIcon))
            {
                // Only RESULT_FAULT shows the defeat sprite; any other status, and a missing
                // GetData, fall through to the win sprite.
                _sprWinIcon.spriteName =  GetData != null && GetData.resultStatus == MissionResultStatus.RESULT_FAULT
                    ? "defeat-mission"
                    : "win-mission";
                _sprWinIcon.MakePixelPerfect();
            }

            _initiator.SetUser(data.userName);
            _target.SetUser(data.destination.username);
        }

        public void onAttackClick(EspionageMissionInfo data)
        {
            // The attack pop-up is seeded with the spied destination; through
            // MissionAttackPopUpInfo's constructors it starts with the robbery goal.
            SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(data.destination.username, data.destination.playerType, data.destination.destinationBase));
        }

        public void onCreatePirateRaidClick(EspionageMissionInfo data)
        {
            // The current pop-up is closed before the raid pop-up opens, and the raid is sent from
            // the base currently shown in BaseView2, not from the mission's base.
            PopUpController.Instance.closePopup();
            SendMissionWithCyborgsPopup.ShowSendPirateRaid(BaseView2.ShownBaseId);
        }

        public void onInspectAlienBaseClick(EspionageMissionInfo data)
        {
            // The overlay is shown before the request and hidden only in its completion callback,
            // so it stays up for the whole wait.
            _watchBaseWaiting.ShowWaiting();
            DiplomacyController.WatchPlayerBase(data.destination.originalUserName, data.destination.destinationBase.id, () => _watchBaseWaiting.Hide());
        }
    }
}
