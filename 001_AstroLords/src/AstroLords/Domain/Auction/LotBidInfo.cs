/*
 * Holds one bid on an auction lot: who placed it, the amount and its times. isMyOne compares the
 * bidder's name with the current player's name.
 */
using Astrolords.Datatypes;
using AstroLords.Player;

namespace AstroLords.Domain.Auction {
	public sealed class LotBidInfo {
		public User participant;
		public int bid;
		public System.DateTime  date;
		public System.DateTime expireAt;

		public LotBidInfo () {

		}

		public bool isMyOne {
            get {
				return participant.Name == PlayerModel.CurrPlayer.Name;
            }
        }
	}
}
