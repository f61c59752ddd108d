// Stands in for the UI kit's scroll bar: a plain stand-in that keeps the bar's value and size and tells
// its listeners when the value changes. Nothing is drawn.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	internal delegate void OnScrollBarChange(UIScrollBar sb);

	public UISprite background;
	internal OnScrollBarChange onChange;

	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;

	/// <summary>
	/// Where the bar is, from 0 (the start) to 1 (the end).
	/// </summary>
	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll == val) return;
			mScroll = val;
			if (onChange != null) onChange(this);
		}
	}

	/// <summary>
	/// How much of the whole the bar covers, from 0 to 1.
	/// </summary>
	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// The bar's transparency: that of its sprites.
	/// </summary>
	public float alpha
	{
		get { return background != null ? background.alpha : 1f; }
		set
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) w.alpha = value;
		}
	}
}
