/*
 * Event kinds carry explicit numbers in decade-like bands: science 0, auction 10s, union and gifts
 * 20s, espionage and sabotage 30s, market 40s, missions 50s and 60s, and clan 140 and up.
 */
namespace AstroLords.Domain.Events
{
	[global::Beebyte.Obfuscator.Skip]
	public enum EventsType
	{
		SCIENCE_COMPLETED = 0,
		AUCTION_OUTBID = 10,
		AUCTION_WIN = 11,
		UNION_OFFER = 20,
		UNION_BREAK = 21,
		USER_GIFT_EVENT = 22,
		UNION_CANCEL_OFFER = 23,
		START_SABOTAGE = 30,
		INCOMING_ESPIONAGE = 31,
		SPIES_EVACUATION = 32,
		UNKNOWN_INCOMING_ESPIONAGE = 33,
		COUNTER_ESPIONAGE = 34,
		OUTCOMING_ESPIONAGE = 35,
		CHANGE_SABOTAGE = 36,
		MARKET_SALE = 40,
		MARKET_AUTO_PURCHASE = 41,
		INCOMING_ROBBERY_MISSION = 50,
		INCOMING_CAPTURE_MISSION = 51,
		BATTLE_QUEUED = 52,
		EXPLORATION_MISSION = 60,
		TRADE_STATION = 70,
		MAIL = 80,
		/// <summary>
		/// Members are declared out of numeric order, so the assigned number identifies an event,
		/// not its position in the list.
		/// </summary>
		CONFIGURABLE_EVENT = 1000,
		CLAN_INVITE_RECEIVED = 140,
		CLAN_INVITE_REJECT = 141,
		CLAN_INVITE_ACCEPT = 142,
		CLAN_LEAVE = 143,
		CLAN_MEMBER_EXPEL = 144,
		YOUR_ASTEROID_CAPTURED = 111,
		YOU_CAPTURED_ASTEROID = 112
	}
}
