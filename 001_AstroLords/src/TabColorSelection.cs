/*
 * Colors a "back" child sprite on each listed section as checked, unchecked or hovered, and keeps
 * one section selected. Start attaches three UIButtonMessage components per section that call
 * OnClick, OnHover and OnOut here. OnEnable marks the first section as checked. SetSelection
 * recolors every section, but only when the source of the call (a click or code) matches
 * _programmaticalChangeColors.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabColorSelection : MonoBehaviour {
	[SerializeField]
	public List<GameObject> _unicalListSections;

	/// <summary>
	/// Starts at 0, which matches the first section highlighted by OnEnable. Only SetSelection
	/// changes it, and OnOut reads it to restore colors.
	/// </summary>
	private int _selectedInd;

	public bool hover_on_checked = false;
	public Color _hover_color;
	public Color _unchecked_color;
	public Color _checked_color;

	[SerializeField]
	private bool _programmaticalChangeColors;

	private void Start() {
		foreach (var section in _unicalListSections) {
			var buttonmessage = section.AddComponent<UIButtonMessage>();

			// Each message targets this object, so the handlers receive the section whose event
			// fired.
			buttonmessage.target = this.gameObject;
			buttonmessage.functionName = "OnClick";
			buttonmessage.trigger = UIButtonMessage.Trigger.OnClick;

			buttonmessage = section.AddComponent<UIButtonMessage>();

			buttonmessage.target = this.gameObject;
			buttonmessage.functionName = "OnHover";
			buttonmessage.trigger = UIButtonMessage.Trigger.OnMouseOver;

			buttonmessage = section.AddComponent<UIButtonMessage>();

			buttonmessage.target = this.gameObject;
			buttonmessage.functionName = "OnOut";
			buttonmessage.trigger = UIButtonMessage.Trigger.OnMouseOut;
		}

	}

	private void OnEnable() {
		foreach (var section in _unicalListSections) {
			section.transform.FindChild("back").GetComponent<UISprite>().color = _unchecked_color;
		}
		// Guards an empty list before the first section is marked.
		if (_unicalListSections.Count > 0) {
			_unicalListSections[0].transform.FindChild("back").GetComponent<UISprite>().color = _checked_color;
		}
	}

	public void OnClick(GameObject section) {
		// IndexOf returns -1 for a GameObject not in the list, and SetSelection then marks every
		// section unchecked.
		SetSelection(_unicalListSections.IndexOf(section), false);
	}

	private void SetSelection(int ind, bool programmatical) {
		// When _programmaticalChangeColors is false, only clicks recolor. When it is true, only
		// SetSelection(int) does and clicks are ignored.
		if (programmatical != _programmaticalChangeColors) {
			return;
		}

		// Stored before recoloring, so OnOut can later restore the checked color to the selected
		// section.
		_selectedInd = ind;

		for (int i = 0; i < _unicalListSections.Count; i++) {
			GameObject section = _unicalListSections[i];
			if (i == ind) {
				section.transform.FindChild("back").GetComponent<UISprite>().color = _checked_color;
			} else {
				var uisprite = section.transform.FindChild("back").GetComponent<UISprite>();
				uisprite.color = _unchecked_color;
			}
		}
	}

	/// <summary>
	/// An index outside the list matches no section and leaves all of them unchecked.
	/// </summary>
	public void SetSelection(int ind) {
		SetSelection(ind, true);
	}

	public void OnHover(GameObject section) {
		UISprite uisprite = section.transform.FindChild("back").GetComponent<UISprite>();
		// When hover_on_checked is false, a section already showing _checked_color keeps it. When
		// it is true, no hover color is applied at all.
		if (!hover_on_checked && uisprite.color != _checked_color) {
			uisprite.color = _hover_color;
		}
	}

	public void OnOut(GameObject section) {
		UISprite uisprite = section.transform.FindChild("back").GetComponent<UISprite>();
		var ind = _unicalListSections.IndexOf(section);
		// The color is recomputed from _selectedInd rather than saved before hover, so the
		// selected section returns to checked and every other to unchecked.
		uisprite.color = ind == _selectedInd ? _checked_color : _unchecked_color;
	}
}
