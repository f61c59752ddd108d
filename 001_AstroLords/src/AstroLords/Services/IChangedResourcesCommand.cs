/*
 * Exposes, as a list, the resources a command changed.
 */
using AstroLords.Domain;
using System.Collections.Generic;
namespace AstroLords.Services
{
	public interface IChangedResourcesCommand
	{
		List<ResourceInfo> getChangedResources
		{
			get;
		}
	}
}
