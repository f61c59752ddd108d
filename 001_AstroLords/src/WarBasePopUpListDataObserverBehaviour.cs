/*
 * Copies the incoming war bases before the base handling runs. This lets the initial selection be
 * the first base with an access level above zero.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;

[Serializable]
public class WarBasePopUpListDataObserverBehaviour:PopUpListDataObserverBehaviour
{
    private List<WarBaseInfo> _bases = new List<WarBaseInfo>();
    protected override void DataHasChanged(string key, object data)
    {
        _bases.Clear();

        IEnumerable<WarBaseInfo> Bases = (IEnumerable<WarBaseInfo>)data;
        foreach (var b in Bases)
        {
            _bases.Add(b);
        }
        base.DataHasChanged(key, data);
    }

    protected override int GetInitialSelectedIndex(int prevSelectedIndex)
    {
        for (int i = 0; i < _bases.Count; ++i)
        {
            // With no such base, -1 is returned, and the base class clamps it to the first entry.
            if (_bases[i].accessLevel > 0)
            {
                return i;
            }
        }
        return -1;
    }
}
