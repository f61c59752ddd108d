/*
 * Keeps one section of a group active. Start adds a UIButtonMessage per section that calls OLA.
 * OLA plays the clicked section's UIButtonTween forward and reverses the others. With whith_arrow
 * set, it also checks the clicked section's UIToggle, and it reverses only those other sections
 * whose toggle was checked, unchecking them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnicalUIToggleSectionBehaviour1 : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _unicalListSections;

    public bool whith_arrow = true;

    // Use this for initialization
    void Start()
    {
        foreach (var section in _unicalListSections)
        {
            var buttonmessage = section.AddComponent<UIButtonMessage>();

            buttonmessage.target = this.gameObject;
            buttonmessage.functionName = "OLA";
            buttonmessage.trigger = UIButtonMessage.Trigger.OnClick;
        }
    }

    public void OLA(GameObject section)
    {
        foreach (var unical_sec in _unicalListSections)
        {
            if (section == unical_sec)
            {
                UIButtonTween tween = unical_sec.GetComponent<UIButtonTween>();
                // Plays forward even when the clicked section is already the active one.
                tween.Play(true);
                if (whith_arrow)
                {
                    unical_sec.GetComponent<UIToggle>().isChecked = true;
                }
            }
            else
            {
                if (whith_arrow)
                {
                    UIToggle toggle = unical_sec.GetComponent<UIToggle>();
                    // Sections with no UIToggle, or already unchecked, are skipped, so their tween
                    // is not reversed again.
                    if (null == toggle || !toggle.isChecked)
                    {
                        continue;
                    }
                    toggle.isChecked = false;
                }
                // With whith_arrow false, every other section's tween is reversed on each click,
                // whatever its state.
                UIButtonTween tween = unical_sec.GetComponent<UIButtonTween>();
                tween.Play(false);
            }
        }
    }

    /// <summary>
    /// A section added after Start gets no click message, but it is still reversed when another
    /// section is clicked.
    /// </summary>
    public void Add(GameObject go)
    {
        this._unicalListSections.Add(go);
    }
}
