/*
 * Repositions the table half a second after it starts and after every enable. The delayed step
 * calls Reposition, resets the drag panel, and then sets repositionNow.
 */
using UnityEngine;

public class TableRefresh : MonoBehaviour
{
    [SerializeField]
    UITable _table;
    [SerializeField]
    UIDraggablePanel _draggablePanel;

    void Start()
    {
        RepositionTable();
    }

    void OnEnable()
    {
        RepositionTable();
    }

    public void RepositionTable()
    {
        if (_table == null)
            return;
        MonoBehaviourInstance.ExecuteAfterDelay(0.5f, ReposTable);
    }

    void ReposTable()
    {
        _table.Reposition();
        if(_draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
        _table.repositionNow = true;
    }
}
