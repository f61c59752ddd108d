/*
 * Adds the id of the base that the changed resources belong to.
 */
namespace AstroLords.Services
{
	public interface IChangedResourcesOnBaseCommand : IChangedResourcesCommand
	{
		long getBaseId
		{
			get;
		}
	}
}
