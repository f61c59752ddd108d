/*
 * Fills one auction lot row from a lot record with the amount, remaining time, price and bidder.
 * Build stores the record and shows either the initial cost or the last bid and its bidder. If a
 * drop-down slot template is assigned, Build spawns it as a child, builds it from the same record
 * and aims the row's button tween at it. OnSlotClick then plays that tween to open or close the
 * slot. Build must run first, because ChangeTime and the details handler both read the stored
 * record.
 */
using Astrolords.Datatypes;
using AstroLords.BaseEntities;
using AstroLords.Configs;
using AstroLords.Domain.Auction;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using BaseCellData = AstroLords.UI.BaseCellData;

namespace AstroLords.UI.Auction
{
	public class AuctionLot:UIBuilder
	{
		private bool _open;
		public AuctionDropDownSlotBuilder fullInfSlot;
		public UILabel participantName;
		public AvatarView _avatar;
		public UILabel price;
		public UILabel pricePerOne;
        public UILabel timeLeft;
        public UILabel tritiy;
        public UISprite mineSprite;
        public UISprite bgSlotCheckedSprite;
		private LotInfo _lotInfo;
        /// <summary>
        /// Local position at which the drop-down slot copy is placed under this row.
        /// </summary>
        private Vector3 _fullInfPosition = new Vector3(-365, 25, 0);

		public void ChangeTime()
		{
			timeLeft.text = _lotInfo.timeLeftFormatted;
			if(fullInfSlot!=null)
			    fullInfSlot.ChangeTime(_lotInfo.timeLeftFormatted);
		}

		public void Build(LotInfo info)
		{
			_lotInfo = info;
			tritiy.text = info.tritiy.ToString();
			timeLeft.text = info.timeLeftFormatted; 
			if(pricePerOne!=null)
				pricePerOne.text = (info.initionalCost/info.tritiy).ToString(); 
			price.text = info.initionalCost.ToString();
			_avatar.gameObject.SetActive(false);
			if(info.lastBid!=null)
			{
				// An empty participant name falls back to the current player's name in the label.
				participantName.text = string.IsNullOrEmpty(info.lastBid.participant.Name) ? 
					PlayerModel.CurrPlayer.Name : info.lastBid.participant.Name;
				price.text = info.lastBid.bid.ToString();
                if (pricePerOne != null)
				    pricePerOne.text = (info.lastBid.bid/info.tritiy).ToString(); 
				_avatar.gameObject.SetActive(true);
				_avatar.SetUser (info.lastBid.participant.Name);
                if (info.lastBid.isMyOne)
                {
                    mineSprite.color = AuctionConstants.myHeaderSectionColor;
                }
			}
            else
            {
                participantName.text = AstroLordsLocalization.getValue("AUCTION_BASE_LOT");
            }

            if (fullInfSlot != null)
            {
                // The template field is overwritten with the spawned instance, so a second Build
                // call would clone that instance rather than the original template.
                fullInfSlot = AddChild(fullInfSlot, _fullInfPosition).GetComponent<AuctionDropDownSlotBuilder>();
                fullInfSlot.Build(info);
                gameObject.GetComponent<UIButtonTween>().tweenTarget = fullInfSlot.gameObject;
            }
		}

        /// <summary>
        /// Any click closes an open slot whatever forward is, restoring the unchecked background
        /// and the avatar; a closed slot opens only when forward is true, and false does nothing.
        /// </summary>
        public void OnSlotClick(bool forward)
        {
            if (_open)
            {
                gameObject.GetComponent<UIButtonTween>().playDirection = AnimationOrTween.Direction.Reverse;
                gameObject.GetComponent<UIButtonTween>().Play(true);
                bgSlotCheckedSprite.color = AuctionConstants.SlotUnCheckedColor;
                _avatar.gameObject.SetActive(true);
                gameObject.GetComponent<UIToggle>().isChecked = false;
                _open = false;
                return;
            }
            if (forward)
            {
                gameObject.GetComponent<UIButtonTween>().playDirection = AnimationOrTween.Direction.Forward;
                gameObject.GetComponent<UIButtonTween>().Play(true);
                bgSlotCheckedSprite.color = AuctionConstants.SlotCheckedColor;
                gameObject.GetComponent<UIToggle>().isChecked = true;
                _avatar.gameObject.SetActive(false);
                _open = true;
                return;
            }            
        }
        public void OnLotDetailsClicked()
        {
            AuctionLotView.Show(_lotInfo);
        }
	}
}
