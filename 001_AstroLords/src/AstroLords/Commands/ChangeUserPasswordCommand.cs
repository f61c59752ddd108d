/*
 * Sends a password change under command id 1, with the current password under password and the
 * replacement under newPassword.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public sealed class ChangeUserPasswordCommand : TimeoutCommand
	{
		public readonly string currentPassword;
		public readonly string newPassword;
		public ChangeUserPasswordCommand(string currentPassword, string newPassword) : base(1)
		{
			this.currentPassword = currentPassword;
			this.newPassword = newPassword;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("password", this.currentPassword);
			data.SetString("newPassword", this.newPassword);
		}
	}
}
