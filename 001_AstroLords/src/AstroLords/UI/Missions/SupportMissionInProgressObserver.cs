/*
 * Shows a support mission's state on screen. Each data change pushes the mission to listeners and
 * sets the visibility of the checkbox, return, delete and result controls. Finished missions get a
 * localized finished label. A once-a-second timer hook, added in Init and removed in Dealloc,
 * repeats that label while the mission is finished.
 */
using AstroLords.Domain.Missions;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace AstroLords.UI.Missions {
    public class SupportMissionInProgressObserver : BaseRecursiveDataTypeObserverBehaviour<SupportMissionInfo>
    {
        [UnityEngine.SerializeField] private UILabel _timeLeft;
        [UnityEngine.SerializeField] private GameObject _returnButton;
        [UnityEngine.SerializeField] private GameObject _deleteButton;
        [UnityEngine.SerializeField] private GameObject _resultObject;
        [UnityEngine.SerializeField] private GameObject _checkbox;

        public override void Init()
        {
            SingleTimer.Instance.OnceASecond += OnUpdate;
            base.Init();
        }

        public override void Dealloc()
        {
            _timeLeft = null;
            SingleTimer.Instance.OnceASecond -= OnUpdate;
            base.Dealloc();
        }

        protected override void DataHasChanged(string key, SupportMissionInfo data)
        {
            base.DataHasChanged(key, data);
            SetValueToListener(data, gameObject);
            GameObjectUtils.setActive(_checkbox, data.IsFinished);

            // Return is offered only for the player's own missions that are still moving to or
            // staying at the destination.
            var isVisibleReturnButton = (data.status == SupportStatus.MOVING_TO_DESTINATION || data.status == SupportStatus.STAY_AT_DESTINATION) && data.accessory == MissionAccessory.OWN;
            _returnButton.SetActive(isVisibleReturnButton);
            if (data.status == SupportStatus.FINISHED)
            {
                _timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
            }


            // The delete and result controls are optional and are skipped when not assigned.
            if (_deleteButton != null)
            {
                GameObjectUtils.setActive(_deleteButton, data.status == SupportStatus.FINISHED); 
            }

            if (_resultObject != null)
            {
                GameObjectUtils.setActive(_resultObject, data.result != null); 
            }

        }

        /// <summary>
        /// Runs each second between Init and Dealloc and only rewrites the label of a finished
        /// mission.
        /// </summary>
        private void OnUpdate()
        {
            if (GetData == null)
            {
                return;
            }

            if (GetData.status == SupportStatus.FINISHED)
            {
                _timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
            }
        }
    }
}
