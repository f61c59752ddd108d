/*
 * Mirrors the auction service's statistics onto the warning and win objects, showing each only
 * while its flag is set, then repositions the optional table so its layout follows the toggled
 * objects.
 */
using AstroLords.Configs;
using AstroLords.Domain.Auction;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Auction
{
	public class AuctionAlertBehaviour : MonoBehaviour
	{
		[SerializeField] private GameObject	    _warningObject;
		[SerializeField] private GameObject	    _winObject;
		[SerializeField] private UITable        _table;

		public void OnEnable()
		{
            AuctionService.OnAuctionChange +=OnUpdate;
			// Applies the current state at once instead of waiting for the next change event.
			OnUpdate ();
		}

		public void OnDisable()
		{
			AuctionService.OnAuctionChange -=OnUpdate;
		}

        private void OnUpdate()
        {
			GameObjectUtils.setActive (_warningObject, AuctionService.instance.statistics.outBid);
			GameObjectUtils.setActive (_winObject, AuctionService.instance.statistics.win);
			if(_table!=null)
				_table.Reposition();
        }		
	}
}
