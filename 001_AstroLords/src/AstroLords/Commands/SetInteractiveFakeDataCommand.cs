/*
 * Sends command 1060 with the given name under interactingUserName, the same key
 * ProfileOtherUserInspectCommand uses.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public class SetInteractiveFakeDataCommand : TimeoutCommand
	{
		public readonly string name;

		public SetInteractiveFakeDataCommand(string name) : base(1060)
		{
			this.name = name;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", this.name);
		}
	}
}
