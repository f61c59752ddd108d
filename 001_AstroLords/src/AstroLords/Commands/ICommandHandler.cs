/*
 * Callback pair for a command: one call receives the result data, the other receives the exception
 * when the command fails.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Loading.Authorization;

namespace AstroLords.Commands
{
	public interface ICommandHandler
	{
		void OnCommandResult(CommandData commandData);
		void OnCommandFail(Exception exception);
	}
}
