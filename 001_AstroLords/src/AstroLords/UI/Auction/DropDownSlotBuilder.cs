/*
 * Builds the expanded bid panel for one lot and keeps a pending bid that the arrow buttons and the
 * input edit. Build derives the bid step as the configured percentage of the current price, which
 * is the initial cost or the last bid. It starts the pending bid at the initial cost, or one step
 * above the last bid, and takes that start as the floor for ReduceBid. OnApplyClick sends the
 * value shown in the label through the auction service behind the waiting overlay.
 * AuctionInputBahaviour switches the input field and both arrows on or off together.
 */
using Astrolords.Datatypes;
using AstroLords.BaseEntities;
using AstroLords.Configs;
using AstroLords.Domain.Auction;
using AstroLords.Player;
using AstroLords.Services;
using System;
using UnityEngine;
using BaseCellData = AstroLords.UI.BaseCellData;

namespace AstroLords.UI.Auction
{
	public class AuctionDropDownSlotBuilder:UIBuilder
	{
		public UILabel bidLabel;
		public AvatarView _currBidOwner;
		public UILabel tritiyLabel;
		public UILabel timeLeftLabel;
		public UILabel ourBidLabel;
		public UILabel auctionerLabel;
        public UISlicedSprite bgSprite;
        public UISlicedSprite bgSprite2;
        public UIImageButton ApplyBtn;
        public UILabel inputLabel;
        public AuctionInputBahaviour input;
        [SerializeField]
        private GameObject _baseLotTip;
        
		[SerializeField]
		private WaitingArrowWithBlackout _makeBetWaiting;

		private int _minBidSteep;
        private int _bidValue;
        private int _minBidValue;
		private LotInfo _lotInfo;

		public void Build(LotInfo info)
		{
            // With the static own-bid flag set, input starts disabled; only a lot whose last bid
            // is ours turns it back on below.
            if (AuctionConstants.DoWeHaveOurBet)
            {
                input.DisableObj();
                inputLabel.enabled = false;
            }

			_lotInfo = info;
			tritiyLabel.text = info.tritiy.ToString();
			timeLeftLabel.text = info.timeLeftFormatted;
			ourBidLabel.text = AstroLordsLocalization.getValue("AUCTION_OURBID_LABEL");  
			var percent = ConfigController.Instance
				.auctionConfigByKey ("Auction config info").bidStepMinRatioInPercentage;
			// The step is the configured percentage of the cost: a cost of 1000 and a value of 10
			// gives a step of 100.
			_minBidSteep = info.initionalCost * percent / 100;
            _bidValue = info.initionalCost;
            bidLabel.text = info.initionalCost.ToString();

			_currBidOwner.gameObject.SetActive (info.lastBid!=null);
            if (info.lastBid != null)
			{
                _baseLotTip.SetActive(false);
				_currBidOwner.gameObject.SetActive(true);
				auctionerLabel.enabled = true;
				bidLabel.text = info.lastBid.bid.ToString();
                var userName = string.IsNullOrEmpty(info.lastBid.participant.Name) ? 
					PlayerModel.CurrPlayer.Name : info.lastBid.participant.Name;
				_currBidOwner.SetUser(userName);
                if (info.lastBid.isMyOne)
                {
                    bgSprite.color = AuctionConstants.myBodySectionColor;
                    ourBidLabel.text = AstroLordsLocalization.getValue("AUCTION_RAISEBID_LABEL");
                    input.EnableObj();
                    inputLabel.enabled = true;
                }
                // After a bid the step follows the bid and the first offer is one step above it: a
                // last bid of 1000 at 10 percent gives a step of 100 and a start of 1100.
                _minBidSteep = info.lastBid.bid * percent / 100;
                _bidValue = info.lastBid.bid + _minBidSteep;
			}
            else
            {
                _baseLotTip.SetActive(true);
                _currBidOwner.gameObject.SetActive(false);
            }
            // The starting bid is also the floor, so without a bid the initial cost itself may be
            // offered.
            _minBidValue = _bidValue;

            



            CheckOnLenghtOfInput(_bidValue.ToString());
            inputLabel.text = _bidValue.ToString();
		}

        public void ChangeTime(string time)
        {
            timeLeftLabel.text = time;
        }

        public void RaiseBid()
        {
            _bidValue += _minBidSteep;
            CheckOnLenghtOfInput(_bidValue.ToString());
            inputLabel.text = _bidValue.ToString();
        }

        /// <summary>
        /// Lowers the bid by one step but never below the floor: with a floor of 1100 and a step of
        /// 100, 1150 drops to 1100, not 1050.
        /// </summary>
        public void ReduceBid()
        {
            _bidValue -= _minBidSteep;
            if (_bidValue < _minBidValue)
            {
                _bidValue = _minBidValue;
            }
            CheckOnLenghtOfInput(_bidValue.ToString());
            inputLabel.text = _bidValue.ToString();
        }
        /// <summary>
        /// Typed text replaces the pending bid as it is, without the floor check that ReduceBid
        /// applies.
        /// </summary>
        public void OnSubmit(string input)
        {
            CheckOnLenghtOfInput(input);
            _bidValue = Convert.ToInt32(input);
        }

		public void OnApplyClick()
		{
			// The bid sent is parsed from the label text, so it is what the player sees.
			_bidValue = int.Parse(inputLabel.text);
			_makeBetWaiting.ShowWaiting();
			AuctionService.instance.MakeBid(_lotInfo,_bidValue,_makeBetWaiting.Hide);
		}

        /// <summary>
        /// Text longer than five characters, such as 100000, gets the smaller label scale.
        /// </summary>
        private void CheckOnLenghtOfInput(string input)
        {
            if (input.Length > 5)
            {
                inputLabel.transform.localScale = new Vector3(18, 18, 1);
            }
            else
            {
                inputLabel.transform.localScale = new Vector3(22, 22, 1);
            }
        }
	}


    public class AuctionInputBahaviour : MonoBehaviour
    {
        public UIInput input;
        public GameObject arrowUp;
        public GameObject arrowDown;
        public UIButtonMessage applyBtn;

        public void DisableObj()
        {
            input.enabled = false;
            arrowUp.SetActive(false);
            arrowDown.SetActive(false);
        }
        public void EnableObj()
        {
            input.enabled = true;
            arrowUp.SetActive(true);
            arrowDown.SetActive(true);
        }
    }
}
