/*
 * Gives a localized description and icon for an entity.
 */
namespace AstroLords.Domain
{
	public interface IIdentifableEntity
	{
		string GetLocalizationDescription { get; }
		string GetLocalizationIcon { get; }
	}
}
