/*
 * Progress bar shown while waiting for other players. It fills over the configured maximum waiting
 * time; if that time passes before Hide is called, the client leaves the battle and enters a
 * captains fight. Hide starts a pre-awake phase that fills the rest of the bar over the client's
 * PreAwakeDelay, then hides the panel when that delay ends.
 */
using UnityEngine;
using Ai.BattleVisualization;
using AstroLords.Generals;
using AstroLords.Battle;

public class WaitForPlayersTip : MonoBehaviour
{
	[SerializeField]
	private GameObject _parent;

	[SerializeField]
	private UILabel _progressLabel;

	[SerializeField]
	private UISlider _progress;

	private float _progressValue = 0f;
	private float _startTime;

	private bool _preAwaken;
	private float _preAwakeProgress;
	private float _remainingDurationBeforeAwake;

	public static WaitForPlayersTip Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		_parent.SetActive(true);
	}

	void OnEnable()
	{
		_preAwaken = false;

		_parent.SetActive(true);

		_progressValue = 0f;
		_startTime = Time.time;
	}

	public void Hide()
	{
		_preAwaken = true;
		_preAwakeProgress = _progressValue;

		// PreAwakeDelay is in milliseconds; the scheduler and Update work in seconds.
		_remainingDurationBeforeAwake = BattleClient.Instance.PreAwakeDelay * 0.001f;
		MonoBehaviourInstance.ExecuteAfterDelay(_remainingDurationBeforeAwake,
		                  () =>
		                  {
			_parent.SetActive(false);
		                  });
	}

	void Update()
	{
		if (!_preAwaken)
		{
			_progressValue += Time.deltaTime / ConfigGeneralVisualization.Instance.BattleWaitingOtherPlayersMaxDuration;
		} else
		{
			_remainingDurationBeforeAwake -= Time.deltaTime;
			// Fills from the level at Hide to 1; hidden at 0.4 with a 2 s delay, after 1 s it
			// reads 0.4 + 0.6 × 0.5 = 0.7.
			_progressValue = _preAwakeProgress + (1 - _preAwakeProgress) * (1 - _remainingDurationBeforeAwake / (BattleClient.Instance.PreAwakeDelay * 0.001f));
		}

		if (_progress != null)
		{
			_progress.sliderValue = _progressValue;
		}
		if (_progressLabel != null)
		{
			// Clamping keeps the label within 0–100% even if the bar value overshoots.
			_progressLabel.text = Mathf.RoundToInt(Mathf.Clamp01(_progressValue) * 100).ToString() + "%";
		}

		// The timeout counts only before Hide.
		if (!_preAwaken && Time.time - _startTime > ConfigGeneralVisualization.Instance.BattleWaitingOtherPlayersMaxDuration)
		{
			BattleClient.ExitBattle();
			GeneralController.EnterCaptainsFight(ArenaModel.CurrentGeneralIdForBattle);
		}
	}
}
