// Stands in for the UI kit's text list: a plain stand-in that keeps a list of text lines and shows them
// on its label, one a line.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;

	List<string> mLines = new List<string>();

	public void Add(string text)
	{
		mLines.Add(text ?? "");
		UpdateLabel();
	}

	public void Clear()
	{
		mLines.Clear();
		UpdateLabel();
	}

	void UpdateLabel()
	{
		UILabel label = textLabel != null ? textLabel : GetComponent<UILabel>();
		if (label != null) label.text = string.Join("\n", mLines.ToArray());
	}
}
