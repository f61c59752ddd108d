/*
 * Serializable auction data holder for the lot list, one lot and a lot bid; each setter stores its
 * value and then reports the property name to the binding system so bound views refresh.
 */
using AstroLords.Domain.Auction;
using System;
using System.Collections.Generic;
using UnityEngine;

[Beebyte.Obfuscator.Skip]
[System.Serializable]
public class AuctionModel:IBindable,IModelBindable,IDealloc
{
	[SerializeField] private LotBidInfo _lotBidInfo;
    [SerializeField] private LotInfo _lotInfo;
    [SerializeField] private List<LotInfo> _lots;

    [Bindable]
    public virtual List<LotInfo> lots
    {
        get { return _lots; }
        set
        {
            _lots = value;

            Binding.dataModelChanged(this, "lots");
        }
    }

    [Bindable]
    public virtual LotInfo lotInfo
    {
        get { return _lotInfo; }
        set
        {
            _lotInfo = value;

            Binding.dataModelChanged(this, "lotInfo");
        }
    }

    [Bindable]
	public virtual LotBidInfo lotBidInfo
	{
		get { return _lotBidInfo; }
		set 
		{
			_lotBidInfo = value;

			Binding.dataModelChanged (this,"lotBidInfo");
		}
	}

    /// <summary>
    /// Clears all three fields directly, so unlike the setters it raises no binding notifications.
    /// </summary>
    public void Dealloc()
    {
        _lotBidInfo = null;
        _lotInfo = null;
        _lots = null;
    }
}
