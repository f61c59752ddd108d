/*
 * Shows one pending mission battle: an attack or defense look, the enemy avatar for non-alien
 * foes, a seconds countdown to the mission's next update, and either a join button or an in-queue
 * state. Init sets the mission id and the fixed visuals. Update then polls the queue state each
 * frame, hides the queue refresh overlay once its interval has passed and redraws the timer. The
 * mission is looked up by id on every access.
 */
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class WaitingMissionBattleView : MonoBehaviour
{
    /// <summary>
    /// Times are in milliseconds, matching the 0.001 scaling to seconds in UpdateTimer.
    /// </summary>
    private const long WarningSoundRemainingTime = 5000;
    /// <summary>
    /// Sets the minimum wait between a queue refresh click and hiding its overlay. A click at tick
    /// 100000 keeps the overlay until tick 110000.
    /// </summary>
    private const long AllowedUpdateMissionInQueueInterval = 10000;
 
    [SerializeField] private GameObject _joiningBattleParent;
    [SerializeField] private GameObject _inQueueParent;
    [SerializeField] private WaitingArrowWithBlackout _inQueueUpdateWaiting;

    [SerializeField] private GameObject _backMyAttack;
    [SerializeField] private GameObject _backMyDefense;
    [SerializeField] private UISprite   _icoMyAttack;
    [SerializeField] private UISprite   _icoMyDefense;
    [SerializeField] private UISprite   _icoMyAlienDefense;
    [SerializeField] private UILabel    _timer;
    [SerializeField] private GameObject _avatarParent;
    [SerializeField] private AvatarView _avatar;

    private string _missionId;
    private bool   _shownInQueue;
    private long _prevRemainingTime;
    private long _lastUpdateMissionInQueue;

    private MissionInfo Mission { get { return PlayerModel.CurrPlayer.Missions.getMissionById(_missionId); } }

    public void Init(bool myAttack, bool vsAlien, string enemyUsername, bool isInQueue, string missionId)
    {
        gameObject.SetActive(true);
        _missionId = missionId;

        _backMyAttack.SetActive(myAttack);
        _backMyDefense.SetActive(!myAttack);
        _icoMyAttack.gameObject.SetActive(myAttack);
        _icoMyDefense.gameObject.SetActive(!myAttack && !vsAlien);
        _icoMyAlienDefense.gameObject.SetActive(!myAttack && vsAlien);

        _avatarParent.gameObject.SetActive(!vsAlien);
        _avatar.SetUser(enemyUsername);

        UpdateInQueue(isInQueue);
        UpdateTimer();
    }

    private void UpdateInQueue(bool inQueue)
    {
        _shownInQueue = inQueue;
        if (_joiningBattleParent != null)
        {
            _joiningBattleParent.SetActive(!_shownInQueue);
        }
        if (_inQueueParent != null)
        {
            _inQueueParent.SetActive(_shownInQueue);
        }
    }

    private void Update()
    {
        UpdateInQueueStatus();
        UpdateWaitingInQueue();
        UpdateTimer();
    }

    private void UpdateInQueueStatus()
    {
        if (!_shownInQueue)
        {
            return;
        }

        // Polled only while the queue state is shown. Once it reports false, the view switches to
        // joining and stays there, because only Init sets the queue state back to true.
        _shownInQueue = WaitingMissionBattlesView.GetShownInQueue(Mission);
        if (_shownInQueue)
        {
            return;
        }

        UpdateInQueue(false);
    }

    private void UpdateTimer()
    {
        if (string.IsNullOrEmpty(_missionId))
        {
            return;
        }
        var mission = Mission;
        if (mission == null)
        {
            return;
        }
        // Remaining time is clamped at 0, and 7400 ms shows as "7".
        var remainingTime = MathHlp.Max(0, mission.nextUpdateDate - AppGlobalVariables.ServerTick);
        _timer.text = ((int)Mathf.Max(0, remainingTime * 0.001f)).ToString();

        // The warning plays on the frame the time first drops below 5000 ms, for example from 5200
        // to 4980. _prevRemainingTime starts at 0, so the view's first timer update stays silent
        // even with under 5000 ms left.
        if (remainingTime < WarningSoundRemainingTime && _prevRemainingTime >= WarningSoundRemainingTime)
        {
            SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.mission_attack_timer);
        }

        _prevRemainingTime = remainingTime;
    }

    private void UpdateWaitingInQueue()
    {
        // Runs only while the queue view is active and its overlay is showing.
        if (!_inQueueParent.gameObject.activeSelf || !_inQueueUpdateWaiting.IsShown)
        {
            return;
        }

        if (_lastUpdateMissionInQueue + AllowedUpdateMissionInQueueInterval > AppGlobalVariables.ServerTick)
        {
            return;
        }

        _inQueueUpdateWaiting.Hide();      
    }

    public void OnUpdateQueueClick()
    {
        _inQueueUpdateWaiting.ShowWaiting();
        // The click tick starts the interval that UpdateWaitingInQueue checks.
        _lastUpdateMissionInQueue = AppGlobalVariables.ServerTick;
        PlayerModel.CurrPlayer.Missions.ForceUpdateMission(Mission);
    }

    public void OnJoinBattleClick()
    {
        MissionBattleLobbyView.Show(_missionId);
    }
}
