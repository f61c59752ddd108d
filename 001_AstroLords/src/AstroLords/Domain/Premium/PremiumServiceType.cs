/*
 * Premium service kinds numbered 0 to 6 by declaration order.
 */
namespace AstroLords.Domain.Premium
{
	public enum PremiumServiceType
	{
		PREMIUM_ACCOUNT,
		ACCELERATE_SCIENCE,
		INCREASING_COMMON_CONTACT_LIST_MAX_SIZE,
		INCREASING_IGNORE_CONTACT_LIST_MAX_SIZE,
		INCREASING_AUTO_PURCHASE_SLOTS_LIMIT,
		AUTO_EXPLORATION,
		AUTO_ESPIONAGE
	}
}
