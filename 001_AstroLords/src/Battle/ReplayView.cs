using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Replay playback controls. When enabled, they are shown only while a replay is playing, and
    /// the checkbox at index 1 is marked as selected. Each button sets the shared replay speed: 0
    /// pauses, and 1, 2, 4 or 8 sets that multiple.
    /// </summary>
    public class ReplayView : MonoBehaviour
    {
        [SerializeField] private GameObject _replayParent;
        [SerializeField] private List<UICheckbox> _speedButtons;

        private void OnEnable()
        {
            if (_replayParent != null)
                _replayParent.SetActive(BattleRepeatController.ReplayIsPlaying);
            
            for (int i = 0; i < _speedButtons.Count; i++)
            {
                _speedButtons[i].isChecked = (i == 1);
            }
        }

        public void OnPausePressed()
        {
            BattleRepeatController.SetSpeed(0);
        }

        public void OnPlayPressed()
        {
            BattleRepeatController.SetSpeed(1);
        }

        public void OnPlay2XPressed()
        {
            BattleRepeatController.SetSpeed(2f);
        }

        public void OnPlay4XPressed()
        {
            BattleRepeatController.SetSpeed(4);
        }

        public void OnPlay8XPressed()
        {
            BattleRepeatController.SetSpeed(8);
        }


    }
}
