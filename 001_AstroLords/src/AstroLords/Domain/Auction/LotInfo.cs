/*
 * Models an auction lot of tritium read from server CommandData, with its latest bid, its expiry
 * time and the time left against the server clock. LotInfoComparer orders lots for an auction
 * list. For each Compare call it stores the pair in fields, picks one of five orderings by
 * sortType, and negates the result when revert is set.
 */
using System;
using Astrolords.Datatypes;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Domain.Auction {
    public sealed class LotInfo {
		public LotBidInfo lastBid;
		public string lotId;
		public int tritiy; 
		public int initionalCost; 
		public DateTime date;
		public int minBidStep;

		private long _expireAt;
		private ArrayList _users;

		public LotInfo() {
			
		}

		/// <summary>
		/// Reads a lot from server data. The bid step is fixed at 10 here rather than read. A last
		/// bid is only built when the "lastBid" key exists, and its bidder name is stored
		/// upper-cased.
		/// </summary>
		public LotInfo(CommandData data) {
			minBidStep = 10;
			tritiy = data.GetInt("tritium");
			initionalCost = data.GetInt("initialCost");
			_expireAt = data.GetLong("expireAt");
            lotId = data.GetString("id");
			if(data.ContainsKey("lastBid")) {
				CommandData lastBidData = data.GetCommandData("lastBid");
				lastBid = new LotBidInfo();
				lastBid.participant = new User(lastBidData.GetString("username").ToUpper());
				lastBid.date = AppUtils.dateByTimestamp(lastBidData.GetLong("date"));
				lastBid.bid = lastBidData.GetInt("bid");
			}
		}
      
		public LotInfo(int tritiy, int initionalCost, DateTime date, string id) {
			this.tritiy = tritiy;
			this.initionalCost = initionalCost;
			this.date = date;
			this.lotId = id; 
		}

		private string getParticipantNameById(string id) {
			string participantName = string.Empty;
			for(int i = 0; i < _users.Count; i++) {
				CommandData data = (CommandData)_users[i];
				if(data.GetString("key").Equals(id) || id.Equals(string.Empty)) {
					participantName = data.GetString("name");
				}
			}   
			return participantName;
		}

		public long expireAt {
			get { return _expireAt; }
		}

		/// <summary>
		/// Milliseconds between the lot's expiry and the current server tick. The span turns
		/// negative once the tick passes expireAt.
		/// </summary>
		public TimeSpan timeLeft {
			get { 
				return TimeSpan.FromMilliseconds(expireAt - AppGlobalVariables.ServerTick);
			}
		}

        /// <summary>
        /// Pads a single digit with a leading zero, e.g. 7 becomes "07" and 12 stays "12".
        /// </summary>
        private string formatTime(int time)
        {
            return time < 10 ? "0" + time : time.ToString();            
        }

		public string timeLeftFormatted {
            get
            {
	            var left = timeLeft;

                // Joins the hours, minutes and seconds of the remaining span as HH:MM:SS, e.g. 2 h
                // 5 min 9 s gives "02:05:09".
                return string.Format("{0}:{1}:{2}", formatTime(left.Hours), formatTime(left.Minutes), formatTime(left.Seconds));
            }
		}
	}

	public class LotInfoComparer : IComparer<LotInfo> {
		public AuctionSortType sortType;
		public bool revert;

		/// <summary>
		/// The two lots of the current Compare call. The Sort helpers read these instead of taking
		/// parameters, so Compare must set them first.
		/// </summary>
		private LotInfo _x;
		private LotInfo _y;

		public LotInfoComparer() {

		}

		private int SortByTritiy() {
			return _x.tritiy.CompareTo(_y.tritiy);
		}
    
		/// <summary>
		/// Orders by current price: the last bid if there is one, else the starting cost. A lot bid
		/// up to 500 sorts after an unbid lot starting at 300.
		/// </summary>
		private int SortByPrice() {
			int priceX = 0;
			int priceY = 0;
			if(_x.lastBid != null) {
				priceX = _x.lastBid.bid;
			} else {
				priceX = _x.initionalCost;
			}
			if(_y.lastBid != null) {
				priceY = _y.lastBid.bid;
			} else {
				priceY = _y.initionalCost;
			}
			return priceX.CompareTo(priceY);
		}

		/// <summary>
		/// Orders by the last bidder's name. Unbid lots use the empty string and so come first in
		/// ascending order.
		/// </summary>
		private int SortByName() {
			string nameX = string.Empty;
			string nameY = string.Empty;
			if(_x.lastBid != null) {
				nameX = _x.lastBid.participant.Name;
			}
			if(_y.lastBid != null) {
				nameY = _y.lastBid.participant.Name;
			}
			return nameX.CompareTo(nameY);
		}

		private int SortByLeftTime() {
			return _x.timeLeft.CompareTo(_y.timeLeft);
		}

		/// <summary>
		/// Orders by integer bid per unit of tritium, e.g. a bid of 250 on 100 tritium gives 2.
		/// Unbid lots count as 0.
		/// </summary>
		private int SortByPricePerOne() {
			int pricePerOneX = 0;
			int pricePerOneY = 0;
			if(_x.lastBid != null) {
				pricePerOneX = _x.lastBid.bid / _x.tritiy;
			}
			if(_y.lastBid != null) {
				pricePerOneY = _y.lastBid.bid / _y.tritiy;
			}
			return pricePerOneX.CompareTo(pricePerOneY);
		}

		public int Compare(LotInfo x, LotInfo y) {
			_x = x;
			_y = y;
			int r = 0;
			// An unknown sortType leaves r at 0, so every pair compares equal.
			switch(sortType) {
				case AuctionSortType.ByName:   r = SortByName();   break;
				case AuctionSortType.ByPrice:  r = SortByPrice();  break;
				case AuctionSortType.ByPricePerOne:  r = SortByPricePerOne();  break;
				case AuctionSortType.ByTime:   r = SortByLeftTime(); break;
				case AuctionSortType.ByTritiy: r = SortByTritiy(); break;
				default: break;
			}
			// revert turns every ordering from ascending to descending.
			if(revert) r *= -1;
			return r;
		}
	}
}
