/*
 * Each frame, compares the panel's vertical scroll bar size with the last seen value. When it
 * changes by more than 0.01, the object is moved: at 0.97 or more it goes under _table with its
 * UIAnchor off, otherwise under the panel's parent with the anchor on.
 */
using UnityEngine;

public class  RadarAoutoExplorationBottonBehaviour: MonoBehaviour
{
    [SerializeField] UIDraggablePanel _panel;
    [SerializeField] Transform _table;
    float _currScrollSize;

    // Update is called once per frame
    void Update()
    {

        if (Mathf.Abs(_currScrollSize - _panel.verticalScrollBar.barSize) > 0.01f)
        {
            _currScrollSize = _panel.verticalScrollBar.barSize;

            Debug.LogError("Changed" + _currScrollSize);

            if (_currScrollSize >= 0.97f)
            {
                transform.parent = _table;
                GetComponent<UIAnchor>().enabled = false;
            }
            else
            {
                transform.parent = _panel.transform.parent;
                GetComponent<UIAnchor>().enabled = true;
            }
        }
    }
}
