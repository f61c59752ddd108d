/*
 * Sets the spy count for auto-espionage.
 */
namespace AstroLords.Premium
{
	public interface IAutoespionageControllable
	{
		void SetSpies(int spies);
	}
}
