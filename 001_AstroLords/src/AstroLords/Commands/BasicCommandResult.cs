/*
 * Command adapter that stores the whole reply data, so a handler can read any field from it
 * directly.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands {
	public sealed class BasicCommandResult : ICommandAdapter {
		public CommandData data;
		public BasicCommandResult() {  }

		public void ApplyCommandData(CommandData data) {
			this.data = data;
		}
	}
}
