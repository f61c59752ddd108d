// Stands in for the UI kit's button colour: a plain stand-in that keeps the colour the button's widget
// has when nothing happens to it.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	Color mColor;
	bool mInit;

	/// <summary>
	/// At first the colour of the button's widget.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			Init();
			return mColor;
		}
		set
		{
			Init();
			mColor = value;
		}
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		UIWidget w = GetComponent<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	/// <summary>
	/// Colours the button's widget, if it has one.
	/// </summary>
	protected void SetColor(Color c)
	{
		Init();
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}
}
