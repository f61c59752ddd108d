/*
 * Command adapter that keeps the received CommandData unchanged in its public data field, without
 * parsing it.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Domain
{
    public class EmptyNotification : ICommandAdapter
	{
        public CommandData data;

		public void ApplyCommandData(CommandData data) {
            this.data = data;
		}
	}
}
