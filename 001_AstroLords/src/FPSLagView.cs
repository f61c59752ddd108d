using Assets.Scripts.Client;
using UnityEngine;

/// <summary>
/// Extends the frame-rate label with network lag: the current lag plus the minimum and maximum from
/// NetworkClient. The label is rewritten only when one of the shown numbers changes.
/// </summary>
public class FPSLagView : FPSView
{
    private int _shownMin;
    private int _shownMax;
    private int _shownLag;
    private string _shownLagText;

    /// <summary>
    /// This replaces the base Update without calling it, so the P-key toggle does not run here.
    /// </summary>
    public override void Update()
    {
        var fps = Mathf.RoundToInt(SettingsController.FPS);
        var lag = NetworkClient.Instance.CalcLag();
        int min, max;
        NetworkClient.Instance.GetMinMaxLag(out min, out max);

        if (fps != _shownFPS || _shownMin != min || _shownMax != max || _shownLag != lag)
        {
            _shownLagText = string.Format("{0:0} fps\nlag={1}ms ({2}-{3})", fps, lag, min, max);
            _shownLag = lag;
            _shownMax = max;
            _shownMin = min;
            _shownFPS = fps;
            _label.text = _shownLagText;
        }
    }
}
