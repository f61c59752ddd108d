/*
 * One auction sorting tab: each click flips its "arrow" child 180 degrees about x and forwards the
 * tab type to its AuctionSortBehaviour.
 */
using AstroLords.Domain.Auction;
using UnityEngine;

namespace AstroLords.UI.Auction.Domain
{
	public class AuctionTabBehaviour:MonoBehaviour
	{
		public AuctionSortBehaviour target;

		public AuctionTabType tabType;

		public void OnClick()
		{
			Transform arrowTransform = transform.FindChild ("arrow");
			if (	arrowTransform!=null)
			{
				Vector3 rotation = arrowTransform.localRotation.eulerAngles;	
				rotation.x += 180;
				arrowTransform.localRotation = Quaternion.Euler(rotation);
			}
			target.OnTabClick(this.tabType);
		}
	}
}
