/*
 * FingerGestures touch filter that returns an empty list when there are no touches or the current
 * NGUI camera is on the NGUI layer, and passes the touches through otherwise.
 */
using UnityEngine;

public class NGUIFingerFilter : FingerGestures.ITouchFilter {
	
	/// <summary>
	/// The same empty list instance is returned on every filtered call.
	/// </summary>
	FingerGestures.FingerList emptyList = new FingerGestures.FingerList();

	public FingerGestures.IFingerList Apply(FingerGestures.IFingerList touches)
	{
		if (touches.Count == 0 || (null != UICamera.currentCamera && UICamera.currentCamera.gameObject.layer == NGUIUtils.NGUI_LAYER))
		{	
			Debug.Log("NGUIFingerFilter fired");
			return emptyList;
		}

		return touches;
	}
}
