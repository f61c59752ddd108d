/*
 * Keeps a UIPanel's clip rectangle fitted to a widget's bounds, narrowed by _cut and shifted by
 * _offset. Update compares the widget's scale and position, the panel's position and clip range,
 * and both tuning vectors against cached copies, and recomputes only when some x or y differs.
 * OnEnable forces one pass on the next frame. The clip range is cached before DoAdjust writes a
 * new one, so after a change the next frame adjusts once more.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PanelClippingAdjuster2 : MonoBehaviour
{
	[SerializeField]
	private UIPanel _panel;
	[SerializeField]
	private UIWidget _widget;
	[SerializeField]
	private Vector2 _cut;
	[SerializeField]
	private Vector2 _offset;

	/// <summary>
	/// These hold the last seen values; only x and y are compared, so a change in z alone does not
	/// trigger an adjustment.
	/// </summary>
	private Vector3 _prevWidgetSize;
	private Vector3 _prevWidgetPos;
	private Vector3 _prevPanelPos;
	private Vector2 _prevCut;
	private Vector2 _prevOffset;
	private Vector4 _prevClipRange;


	void OnEnable()
	{
		MonoBehaviourInstance.ExecuteAtNextFrame(() => AdjustIfNeeded(true));
	}

	void Update()
	{
		AdjustIfNeeded(false);
	}

	void AdjustIfNeeded(bool force)
	{
		if (_panel == null || _widget == null)
			return;
		if (_prevWidgetSize.x != _widget.transform.localScale.x ||
			_prevWidgetSize.y != _widget.transform.localScale.y ||
			_prevWidgetPos.x != _widget.transform.position.x ||
			_prevWidgetPos.y != _widget.transform.position.y ||
			_prevPanelPos.x != _panel.transform.position.x ||
			_prevPanelPos.y != _panel.transform.position.y ||
			_prevClipRange.x != _panel.clipRange.x ||
			_prevClipRange.y != _panel.clipRange.y ||
			_prevClipRange.z != _panel.clipRange.z ||
			_prevClipRange.w != _panel.clipRange.w ||
			_prevCut.x != _cut.x ||
			_prevCut.y != _cut.y ||
			_prevOffset.x != _offset.x ||
			_prevOffset.y != _offset.y || 
			force)
		{
			_prevWidgetSize = _widget.transform.localScale;
			_prevWidgetPos = _widget.transform.position;
			_prevPanelPos = _panel.transform.position;
			_prevClipRange = _panel.clipRange;
			_prevCut = _cut;
			_prevOffset = _offset;
			DoAdjust();
		}
	}

	void DoAdjust()
	{
		var bounds = NGUIMath.CalculateAbsoluteWidgetBounds(_widget.transform);
		// Widget bounds come back in world space and are moved into the panel's local space so the
		// clip range uses the panel's coordinates.
		bounds.center = _panel.transform.InverseTransformPoint(bounds.center);
		bounds.extents = _panel.transform.InverseTransformVector(bounds.extents);

		// clipRange holds centre x, centre y, width and height; e.g. local centre (0, 0), extents
		// (100, 50), cut (20, 10) and offset (5, 0) give (5, 0, 180, 90).
		_panel.clipRange = new Vector4(
			bounds.center.x + _offset.x,
			bounds.center.y + _offset.y,
			bounds.extents.x * 2 - _cut.x,
			bounds.extents.y * 2 - _cut.y
		);
	}
}
