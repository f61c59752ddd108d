/*
 * A popup list observer whose OnDisable only calls the base class.
 */
using UnityEngine;

public class TransportationPopupListDataObserverBehaviour : PopUpListDataObserverBehaviour
{
    public override void OnDisable()
    {
        base.OnDisable();

    }
}
