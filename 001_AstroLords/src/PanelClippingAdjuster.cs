using UnityEngine;

/// <summary>
/// Keeps a UIPanel's clip width equal to a transform's x scale, checking every frame (including in
/// edit mode) and acting only when the scale changes. Optionally, the clip center is moved so that
/// a corner of the clip area sits on the panel origin.
/// </summary>
[ExecuteInEditMode]
public class PanelClippingAdjuster : MonoBehaviour
{

	[SerializeField]
	private Transform _tranformToAdjust;
    [SerializeField]
    private UIPanel _panel;
    [SerializeField]
    private bool _adjustCenter;
    [SerializeField]
    private bool _adjustCenterToTopRight;

    private float _currWidth;


    void Update()
    {
        if (_tranformToAdjust != null && _panel != null)
        {
            if (_tranformToAdjust.localScale.x != _currWidth)
            {
                _currWidth = _tranformToAdjust.localScale.x;
                var clipRange = _panel.clipRange;
                clipRange.z = _currWidth;
                if (_adjustCenter)
                {
                    // _adjustCenter takes priority. For a 200 by 100 clip it gives center (100,
                    // -50), putting the top-left corner at the origin; the top-right option gives
                    // (-100, -50).
                    clipRange.x = clipRange.z/2;
                    clipRange.y = (-1)*clipRange.w/2;
                }
                else if (_adjustCenterToTopRight)
                {
                    clipRange.x = (-1)*clipRange.z/2;
                    clipRange.y = (-1)*clipRange.w/2;
                }
                _panel.clipRange = clipRange;
            }
        }
    }
}
