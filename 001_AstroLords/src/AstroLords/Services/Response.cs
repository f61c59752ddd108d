/*
 * Holds a command and the CommandData given with it, both readonly; subclasses add typed fields
 * read from that data.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;

namespace AstroLords.Services
{
	public class Response
	{
		public readonly CommandData data;
		public readonly Command command;

		public Response(Command command, CommandData data)
		{
			this.command = command;
			this.data = data;
		}
	}
}
