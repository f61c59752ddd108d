/*
 * Manages a list of collapsible sections so that a click on one section collapses every other
 * checked section. Init and AddSection hook each section: its click sends onUnicalSectionClick to
 * this object, and its UIButtonTween reports completion to onUnicalSectionTweenComplete. When a
 * tween finishes, two delayed callbacks refresh the optional draggable panel and can spring it
 * toward the opened section. They also ask any table on this object to reposition. Init creates an
 * empty list when none is serialized.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnicalUIToggleSectionBehaviour : BaseBehaviour
{

    [SerializeField] List<GameObject> _unicalListSections;
    [SerializeField] UIDraggablePanel _draggablePanel;
    [SerializeField] Vector3 _offset;
    [SerializeField] bool _springToTween = false;
    [SerializeField] bool _isScrolledToFirst = true;

    /// <summary>
    /// Out-of-range indexes, and calls after Dealloc has nulled the list, return null instead of
    /// throwing.
    /// </summary>
    public GameObject GetSectionByInd(int ind)
    {
        if (null == _unicalListSections || ind < 0 || ind >= _unicalListSections.Count)
        {
            return null;
        }
        else
        {
            return _unicalListSections[ind];
        }
    }

    public override void Init()
    {
        base.Init();

        if (null == _unicalListSections)
        {
            _unicalListSections = new List<GameObject>();
        }


        foreach (GameObject go in _unicalListSections)
        {
            handleSection(go);
        }
    }

    void handleSection(GameObject section)
    {
        // A click message is added when the section has none, or when the first UIButtonMessage
        // found calls a different function. In that second case the new component sits beside the
        // existing one.
        if (null != section.GetComponent<UIButtonMessage>() &&
            section.GetComponent<UIButtonMessage>().functionName != "onUnicalSectionClick" || null == section.GetComponent<UIButtonMessage>())
        {
            UIButtonMessage buttonMessage = section.AddComponent<UIButtonMessage>();
            buttonMessage.target = gameObject;
            buttonMessage.functionName = "onUnicalSectionClick";
            buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
        }

        // Each section is expected to carry a UIButtonTween. Its finish callback is pointed at
        // this object, so every section's tween ends in onUnicalSectionTweenComplete.
        UIButtonTween tween = section.GetComponent<UIButtonTween>();
        tween.eventReceiver = gameObject;
        tween.callWhenFinished = "onUnicalSectionTweenComplete";
    }

    public void AddSection(GameObject section)
    {
        // The section is hooked before it joins the list. All checked sections are then collapsed,
        // except when the list now holds exactly one section.
        handleSection(section);
        _unicalListSections.Add(section);
        CloseAllSections();

    }

    public void RemoveSection(GameObject section)
    {
        // Only removes the section from the list; the message and tween hooks added by
        // handleSection stay on it.
        _unicalListSections.Remove(section);
    }

    public override void Dealloc()
    {
        // The list is nulled before base cleanup. After this, GetSectionByInd returns null and
        // section clicks are ignored.
        _unicalListSections = null;
        base.Dealloc();
    }

    public bool ContainsSection(GameObject section)
    {
        return _unicalListSections.Contains(section);
    }

    /// <summary>
    /// Called by each section's UIButtonMessage with the clicked section. CloseAllSections passes
    /// null instead, so no section is spared. A list holding exactly one section is never collapsed
    /// here.
    /// </summary>
    public void onUnicalSectionClick(GameObject section)
    {
        if (null == _unicalListSections || _unicalListSections.Count == 1)
        {
            return;
        }
        if (_isScrolledToFirst)
        {
            // Every scroll bar under this object is reset to 0, the start of its range.
            foreach(UIScrollBar scrollBar in gameObject.GetComponentsInChildren<UIScrollBar>())
            {
                scrollBar.scrollValue = 0.0f;
            }
        }

        UIToggle toggle;
        foreach (GameObject go in _unicalListSections)
        {
            if (section == go)
            {
                continue;
            }

            // Sections without a UIToggle, or with an unchecked one, are left alone. Each checked
            // one gets a simulated toggle click and its tween played in reverse.
            toggle = go.GetComponent<UIToggle>();
            if (null == toggle || !toggle.isChecked)
            {
                continue;
            }
            toggle.OnClick();
            go.GetComponent<UIButtonTween>().Play(false);
        }
    }

    public void CloseAllSections()
    {
        onUnicalSectionClick(null);
    }

    public void onUnicalSectionTweenComplete(UITweener tween)
    {
        // After 0.05 s the panel is disabled and re-enabled so its enable handling runs again, and
        // then bounds are enforced. If springing is on and the tween played forward, the panel
        // springs toward _offset minus the section's parent local position. For example, _offset
        // (0,0,0) with the parent at (0,-240,0) gives (0,240,0).
        MonoBehaviourInstance.ExecuteAfterDelay(0.05f, () => 
        {
            if (null != _draggablePanel)
            {
                _draggablePanel.enabled = false;
                _draggablePanel.enabled = true;
                _draggablePanel.RestrictWithinBounds(true);

                if (_springToTween && tween.direction == AnimationOrTween.Direction.Forward)
                {
                    Vector3 spring = _offset - tween.transform.parent.localPosition;
                    SpringPanel.Begin(_draggablePanel.gameObject, spring, 10.0f);
                }
            }

            // Whichever of the three table types is present on this object is flagged to lay out
            // its rows again after the tween.
            var extendedTable = GetComponent<ExtendedUITable>();
            if (extendedTable != null)
            {
                extendedTable.repositionNow = true;  
            }
            var missionsTable = GetComponent<MissionsUITable>();       
            if (missionsTable != null)
            {
                missionsTable.repositionNow = true;  
            }
            var uiTable = GetComponent<UITable>();       
            if (uiTable != null)
            {
                uiTable.repositionNow = true;  
            }

        });
        // Runs after the 0.05 s callback and repeats the spring and the bounds restriction, this
        // time with the spring first.
        MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () =>
        {
            if (null != _draggablePanel)
            {
                if (_springToTween && tween.direction == AnimationOrTween.Direction.Forward)
                {
                    Vector3 spring = _offset - tween.transform.parent.localPosition;
                    SpringPanel.Begin(_draggablePanel.gameObject, spring, 10.0f);
                }
                _draggablePanel.RestrictWithinBounds(true);
            }
        });
    }

}
