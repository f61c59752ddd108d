/*
 * Flips the checked state of the linked toggle on click, doing nothing when disabled or unlinked.
 */
using UnityEngine;

public class UIToggleLink : MonoBehaviour {
    [SerializeField]
    private UIToggle _link;

    public void OnClick() {
        if (!enabled || null == _link)
            return;
        
        _link.isChecked = !_link.isChecked;
    }
}
