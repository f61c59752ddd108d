// Stands in for the text menu of the label add-on (the copy / select-all menu that an extended label
// opens over selected text): a plain stand-in that keeps the one menu and whether it is open. Nothing
// is drawn.
using UnityEngine;

public class UITextMenu : MonoBehaviour
{
	public static UITextMenu instance;

	bool mOpen;

	public bool isOpen
	{
		get { return mOpen; }
	}

	/// <summary>
	/// Opens the menu with the entries that can be used now.
	/// </summary>
	public void Open(bool canCopy, bool canCut, bool canSelectAll, bool canPaste)
	{
		mOpen = true;
	}

	/// <summary>
	/// Losing the selection closes the menu.
	/// </summary>
	void OnSelect(bool isSelected)
	{
		if (!isSelected) mOpen = false;
	}

	void Awake()
	{
		if (instance == null) instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
