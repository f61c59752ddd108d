/*
 * Controls one premium service's prolongation, auto-prolong setting and suspension.
 */
namespace AstroLords.Premium.Controller
{
	public interface IDurablePremiumServiceControllable
	{
		void Prolong(string intervalName, long serverTime);

		void SetAutoProlong(bool enabled);

		void SetSuspended(bool suspended);
	}
}
