/*
 * Shows one replay row with actions. It displays the replay name, saves the replay through
 * BattleRepeatSlot, and starts either playback or a results view through BattleRepeatController.
 * Each request shows its own optional waiting indicator, which the matching callback hides.
 * TweenSlot expands or collapses the row with the same open and close pattern that
 * ProfileToggleItem uses.
 */
using UnityEngine;
using Battle;
using Astrolords.Datatypes;
using Failures = Astrolords.Datatypes.CommandResponse.FailureReasons;

public class ReplayView : MonoBehaviour
{
    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private WaitingArrowWithBlackout _playWaiting;

    [SerializeField]
    private WaitingArrowWithBlackout _resultsWaiting;

    [SerializeField]
    private UIButtonTween _tween;

    private RepeatInfo _replay;

    private bool _open;

    public void Show(RepeatInfo replay)
    {
        _replay = replay;
        _name.text = replay.name;
    }

    public void OnSaveClick()
    {
        BattleRepeatSlot.OnSaveRepeatPressed(_replay.id);
    }

    #region play repeats
    public void OnPlayPressed()
    {
        if (_playWaiting != null)
        {
            _playWaiting.ShowWaiting();
        }

        // Decorations come from the replay's battle preset, and the callback hides the spinner
        // whatever the outcome.
        var playResult = BattleRepeatController.Instance.PlayBattleRepeatRequest(_replay.id, BattleVisualizationConfig.GetDecorationsByBattlePreset(_replay.preset), (success) => PlayButtonRepeatResponce(success));
    }

    private void PlayButtonRepeatResponce(bool success)
    {
        // success is not checked; the spinner is hidden on any response.
        if (_playWaiting != null)
        {
            _playWaiting.Hide();
        }
    }
    #endregion

    #region fast repeats
    public void OnResultsPressed()
    {
        if (_resultsWaiting != null)
        {
            _resultsWaiting.ShowWaiting();
        }

        // The response and request are passed through, but the callback only hides the spinner.
        BattleRepeatController.Instance.WatchBattleResultsRequest(_replay.id, BattleVisualizationConfig.GetDecorationsByBattlePreset(_replay.preset), (response, request) => WatchBattleResultsResponse(response, request));
    }

    private void WatchBattleResultsResponse(CommandData responce, CommandData request)
    {
        if (_resultsWaiting != null)
        {
            _resultsWaiting.Hide();
        }
    }
    #endregion

    public void TweenSlot(bool forward)
    {
        // An open row always collapses regardless of forward; a closed row expands only when
        // forward is true.
        if (_open)
        {
            _tween.playDirection = AnimationOrTween.Direction.Reverse;
            _tween.Play(true);
            _open = false;
            return;
        }
        if (forward)
        {
            _tween.playDirection = AnimationOrTween.Direction.Forward;
            _tween.Play(true);
            _open = true;
        }
    }
}
