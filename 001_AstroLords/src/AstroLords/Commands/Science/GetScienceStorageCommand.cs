/*
 * Requests the science storage, adding no request fields or reply handling of its own.
 */
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public sealed class GetScienceStorageCommand : TimeoutCommand
	{
		public GetScienceStorageCommand():base(1998) // 1998 - GetScienceStorage
		{
		}
	}
}
