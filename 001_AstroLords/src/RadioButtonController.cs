/*
 * Keeps a group of RadioButtonHandler children mutually exclusive and re-lays out an NGUI table
 * when the group changes. UpdateContents must run first to register the handlers. After that, a
 * handler that becomes checked unchecks every other handler through SetCheckProgramatically, which
 * does not notify the controller again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RadioButtonController : MonoBehaviour
{
    [SerializeField]
    private UITable tableToReposition;
    private List<RadioButtonHandler> handlers = new List<RadioButtonHandler>();

    public void UpdateContents()
    {
        handlers.Clear();
        foreach (RadioButtonHandler handler in transform.GetComponentsInChildren<RadioButtonHandler>())
        {
            handler.SetController(this);
            handlers.Add(handler);
        }

        Reposition();
    }

    public void OnRadioButtonCheckedChanged(RadioButtonHandler radioButton)
    {
        if (radioButton.Checked)
        {
            foreach (RadioButtonHandler handler in handlers)
            {
                if (handler == radioButton)
                    continue;
                handler.SetCheckProgramatically(false);
            }
        }
        Reposition();
    }

    /// <summary>
    /// Flags the table immediately and once more 0.1 s later through a coroutine, so the table
    /// repositions twice.
    /// </summary>
    private void Reposition()
    {
        if (null != tableToReposition)
        {
            tableToReposition.repositionNow = true;
            StartCoroutine(WaitAndReposition(0.1f));
        }
    }

    IEnumerator WaitAndReposition(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        tableToReposition.repositionNow = true;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
