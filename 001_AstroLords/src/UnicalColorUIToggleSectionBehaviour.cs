/*
 * Makes a group of toggle sections mutually exclusive. Init, overriding BaseBehaviour, adds a
 * UIButtonMessage to each section that calls onUnicalSectionClick here. That handler unchecks
 * every other checked toggle and plays its UIButtonTween in reverse. Dealloc empties the list
 * before base cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnicalColorUIToggleSectionBehaviour : BaseBehaviour {
    [SerializeField]
    private List<GameObject> _unicalListSections;

	public override void Init () {
        base.Init();

	    // Only sections in the list when Init runs get a click message. Sections added later with
	    // Add still take part in unchecking.
	    if (_unicalListSections == null) {
	        return;
	    }

	    foreach (var section in _unicalListSections) {
			var buttonmessage = section.AddComponent<UIButtonMessage>();

			buttonmessage.target = this.gameObject;
			buttonmessage.functionName = "onUnicalSectionClick";
			buttonmessage.trigger = UIButtonMessage.Trigger.OnClick;
	    }
	}

	public override void Dealloc () {
		_unicalListSections.Clear ();
		base.Dealloc ();
	}

	public void onUnicalSectionClick(GameObject section) {
		foreach(var unical_sec in _unicalListSections) {
			// The clicked section itself is left untouched; only the others are examined.
			if (section == unical_sec) {
			}
			else {
				UIToggle toggle = unical_sec.GetComponent<UIToggle>();
				// Sections without a UIToggle, or already unchecked, are skipped, so their tween
				// is not replayed.
				if (null != toggle && toggle.isChecked) {
					toggle.isChecked = false;
					UIButtonTween tween = unical_sec.GetComponent<UIButtonTween>();
					tween.Play(false);
				}
			}
		}
	}

    public void Add(GameObject go)
    {
        this._unicalListSections.Add(go);
    }

    public void Clear()
    {
        if (this._unicalListSections != null)
        {
            this._unicalListSections.Clear();
        }
    }
}
