/*
 * Each LateUpdate, in the editor as well, sets a sprite's local y scale to the vertical distance
 * between two anchors, measured in the sprite parent's space. For example, anchors at y 120 and
 * -30 give a scale of 150. Nothing changes if any reference is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HeightByAnchors : MonoBehaviour
{
	[SerializeField]
	private Transform _anchor1;
	[SerializeField]
	private Transform _anchor2;

	[SerializeField]
	private UISprite _sizedSprite;

	private void LateUpdate()
	{
		if (_sizedSprite == null || _anchor1 == null || _anchor2 == null)
		{
			return;
		}

		var localAnchoredPosition1 = _sizedSprite.transform.parent.InverseTransformPoint(_anchor1.transform.position);
		var localAnchoredPosition2 = _sizedSprite.transform.parent.InverseTransformPoint(_anchor2.transform.position);

		var h = Mathf.Abs(localAnchoredPosition1.y - localAnchoredPosition2.y);

		var tScale = _sizedSprite.transform.localScale;
		tScale.y = h;

		_sizedSprite.transform.localScale = tScale;
	}
}
