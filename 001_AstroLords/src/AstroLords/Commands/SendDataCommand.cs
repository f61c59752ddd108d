/*
 * Sends caller-built data under a given command id and adds messageId from MessageId when
 * prepared; the constructor logs an error if the data already has a messageId key.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public class SendDataCommand : Command
	{
		private CommandData _data;

		public SendDataCommand(int commandId, CommandData data) : base(commandId, true)
		{
			_data = data;
			if (_data.ContainsKey("messageId"))
			{
				UnityEngine.Debug.LogError(string.Format("Command {0} should not contain messageId when sent with responders as parameters", commandId));
			}
		}

		internal override CommandData PrepareRequest()
		{
			_data.SetString("messageId", MessageId);
			return _data;
		}
	}
}
