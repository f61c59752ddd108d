/*
 * Passes a command result or fault to every queued responder, and each one is removed before it is
 * called.
 */
using AstroLords.Services;

namespace AstroLords.Commands {
	internal class CommandAsyncToken : AsyncToken {
		public CommandAsyncToken() {
		}

		public void FireFault(CommandException exception) {
			// The queue is emptied, so each responder runs at most once per token.
			while (responders.Count > 0) {
				var responder = responders.Dequeue();
				responder.InvokeFault(exception);
			}
		}

		public void FireResponse(Response response) {
			while (responders.Count > 0) {
				var responder = responders.Dequeue();
				responder.InvokeResult(response);
			}
		}
	}
}
