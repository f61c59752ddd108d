/*
 * Starts on the entry whose base name matches the currently shown base, otherwise -1, which the
 * base class clamps to the first entry.
 */
using UnityEngine;

public class TradePopupListDataObserverBehaviour : PopUpListDataObserverBehaviour
{
    protected override int GetInitialSelectedIndex(int prevSelectedIndex)
    {
        for (int i = 0; i < _values.Count; ++i)
        {
            if ((_values[i] as AstroLords.Domain.Base.ExtendedBaseInfo).name == AstroLords.Player.BaseView2.ShownBase.Name)
            {
                return i;
            }
        }

        return -1;
    }
}
