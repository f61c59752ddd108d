/*
 * Renames the player. The command sends the new name, and the reply becomes a
 * ProfileChangeUserNameResponse that reads the deuterium value from the nested data object.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class ProfileChangeUserNameResponse : Response
	{
		public readonly long deuterium;
		public readonly string changedName;

		public ProfileChangeUserNameResponse(Command command, CommandData data) : base(command, data)
		{
			deuterium = data.GetCommandData("data").GetLong("deuterium");
			// Taken from the command, not the reply. The as cast yields null, and so an exception,
			// for any other command type.
			changedName = (command as ProfileChangeUserName).name;
		}
	}

	public class ProfileChangeUserName : TimeoutCommand
	{
		public readonly string name;

		public ProfileChangeUserName(string name) : base(1601)
		{
			this.name = name;

		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("name", this.name);
		}
		protected override Response DoProcessResponse(CommandData data)
		{
			return new ProfileChangeUserNameResponse(this, data);
		}
	}
}
