// Stands in for the UI kit's popup list: a plain stand-in that keeps the list's items and its
// selection, shows the selection on its label and tells onSelectionChange when it changes. The list
// never opens; a run or a test picks an item by setting the selection.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public OnSelectionChange onSelectionChange;

	[SerializeField] string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			if (onSelectionChange != null) onSelectionChange(value);
		}
	}

	/// <summary>
	/// With a label, the list shows its selection from the start: the first item when none is chosen.
	/// </summary>
	void Start()
	{
		if (textLabel == null) return;
		string chosen = mSelectedItem;
		if (string.IsNullOrEmpty(chosen) && items.Count > 0) chosen = items[0];
		mSelectedItem = null;
		selection = chosen;
	}
}
