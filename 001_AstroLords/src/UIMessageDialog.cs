/*
 * Keeps the contact and main tables of a message dialog laid out, repositioning both on awake, on
 * enable and on each contact click.
 */
using UnityEngine;

public class UIMessageDialog : Dialog
{
    #region UNITY_INSPECTOR_FIELDS

    [SerializeField]
    private UITable main_table;

    [SerializeField]
    private UITable contact_table;

    #endregion

    void Awake()
    {
        contact_table.Reposition();
        main_table.Reposition();
    }

    void OnEnable()
    {
        contact_table.Reposition();
        main_table.Reposition();
        // On enable the main table is also flagged to reposition again on its next update.
        main_table.repositionNow = true;
    }

    void Update()
    {
        
    }

    public void OnContactClick(UITweener sender)
    {
        contact_table.Reposition();
        main_table.Reposition();
    }
}
