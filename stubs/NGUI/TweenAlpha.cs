// Stands in for the UI kit's alpha tween: a plain stand-in that fades its object's widget (or, when
// the object has none, the widgets under it) from one alpha to another.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget[] mWidgets;

	UIWidget[] widgets
	{
		get
		{
			if (mWidgets == null)
			{
				UIWidget w = GetComponent<UIWidget>();
				mWidgets = w != null ? new UIWidget[] { w } : GetComponentsInChildren<UIWidget>();
			}
			return mWidgets;
		}
	}

	public float alpha
	{
		get { return widgets.Length > 0 ? widgets[0].alpha : 0f; }
		set
		{
			foreach (UIWidget w in widgets) w.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}
