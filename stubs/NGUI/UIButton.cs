// Stands in for the UI kit's button: a plain stand-in, a button colour that can be switched off; an
// off button's collider is off, so it takes no clicks, and its widget shows the disabled colour.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	/// <summary>
	/// Whether the button takes clicks: its collider's switch (the button's own when it has none).
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetColor(value ? defaultColor : disabledColor);
		}
	}
}
