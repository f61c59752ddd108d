/*
 * Sets the pilot count for auto-exploration.
 */
namespace AstroLords.Premium
{
	public interface IAutoexplorationControllable
	{
		void SetPilots(int pilots);
	}
}
