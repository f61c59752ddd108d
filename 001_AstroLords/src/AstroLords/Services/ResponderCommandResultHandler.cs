/*
 * Callback that receives a command, constrained to Command and its subtypes.
 */
using AstroLords.Commands;
namespace AstroLords.Services
{
	public delegate void ResponderCommandResultHandler<T>(T command) where T : Command;
}
