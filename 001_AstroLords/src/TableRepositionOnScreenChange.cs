/*
 * Repositions _table one second after enabling and one second after each change in screen width or
 * height, which Update finds by comparing with cached values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TableRepositionOnScreenChange : MonoBehaviour
{
    [SerializeField]
    private UITable _table;

    /// <summary>
    /// Both start at zero, so the first Update also schedules a reposition.
    /// </summary>
    private int _currSceenWidth;
    private int _currScreenHeight;

    void OnEnable()
    {
        Invoke("Reposition", 1f);
    }

    void Update()
    {
        if (Screen.width != _currSceenWidth || Screen.height != _currScreenHeight)
        {
            _currSceenWidth = Screen.width;
            _currScreenHeight = Screen.height;
            Invoke("Reposition", 1f);
        }
    }

    private void Reposition()
    {
        _table.Reposition();
    }
}
