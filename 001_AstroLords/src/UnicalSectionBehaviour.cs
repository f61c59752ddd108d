/*
 * Registers this object as a section with the nearest parent UnicalUIToggleSectionBehaviour while
 * it is enabled and removes it when it is disabled.
 */
using UnityEngine;

public class UnicalSectionBehaviour : MonoBehaviour
{
    private UnicalUIToggleSectionBehaviour _table;

    public bool IsInited = false;

    private void Start()
    {
        _table = NGUITools.FindInParents<UnicalUIToggleSectionBehaviour>(gameObject);

        // Unity runs OnEnable before Start, so the first OnEnable finds no _table; calling it
        // again here performs the registration.
        OnEnable();
    }

    private void OnEnable()
    {
        if (null == _table)
            return;

        _table.AddSection(gameObject);
    }

    private void OnDisable()
    {
        if (null == _table)
            return;

        _table.RemoveSection(gameObject);
    }
}
