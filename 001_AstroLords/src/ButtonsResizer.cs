/*
 * Lays out a row of buttons. When several are active, each UIStretch gets an equal share of the
 * width; when exactly one is active, it gets a fixed width and its parent is moved. Extra objects
 * are hidden once the number of active buttons reaches a threshold. Resize can be called directly,
 * or triggered by ticking _resize, which Update runs once and then clears, including in edit mode.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ButtonsResizer : MonoBehaviour
{
	[SerializeField]
    private List<UIStretch> _stretches;

	[SerializeField]
    private bool _resize;
	[SerializeField]
	private UITable _table;

	[SerializeField]
	private List<GameObject> _hiddenWhenMany;

	[SerializeField]
	private float _singleButtonWidth = 0.42f;

	[SerializeField]
	private int _hideGOTreshold = 5;
	
	void Update()
	{
		if (_resize)
		{
			Resize();
			_resize = false;
		}
	}

	public void Resize()
	{
		int activeCount = 0;
		UIStretch lastActiveStretchFound = null;
		foreach (UIStretch stretch in _stretches)
		{
			if (stretch.gameObject.activeInHierarchy)
			{
				activeCount++;
				lastActiveStretchFound = stretch;
			}
		}
		if (activeCount == 1)
		{
			if (lastActiveStretchFound != null)
			{
				HandleSingleButton(lastActiveStretchFound);
			}
		}
		else
		{
		    foreach (UIStretch stretch in _stretches)
		    {
		        stretch.enabled = true;
		        // Every stretch, active or not, gets 1/activeCount of the width; for example, 4
		        // active buttons get 0.25 each.
		        stretch.relativeSize.x = 1f / activeCount;
		    }
		    if (_table != null)
		    {
		        _table.enabled = true;
		        _table.Reposition();
                // The table is repositioned again after 0.1 s, so it is laid out once more after
                // the stretches have run.
                MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () => _table.Reposition());
		    }
		}
		if (_hiddenWhenMany != null)
		{
			foreach (GameObject go in _hiddenWhenMany)
			{
				// These objects stay visible only while fewer than _hideGOTreshold buttons are
				// active; with the default of 5, four active buttons keep them shown and five hide
				// them.
				go.SetActive(activeCount < _hideGOTreshold);
			}
		}
	}

	private void HandleSingleButton(UIStretch button)
	{
		if (_table != null)
		{
			// The table is switched off so its layout does not move this button again.
			_table.enabled = false;
		}
		button.enabled = true;
		button.relativeSize.x = _singleButtonWidth;

		var pos = button.transform.parent.localPosition;
		// The parent's x is set to half the screen width, converted by UIRoot's pixel size
		// adjustment.
		pos.x = Screen.width * UIRoot.GetPixelSizeAdjustment(gameObject)/2;
		button.transform.parent.localPosition = pos;
	}
}
