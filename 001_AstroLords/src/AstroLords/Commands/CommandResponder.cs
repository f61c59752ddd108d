using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands{
	/// <summary>
	/// Responders implement the two protected hooks, and the command layer calls them through the
	/// internal Invoke methods.
	/// </summary>
	public abstract class CommandResponder {
		protected CommandResponder() {
		}

		protected abstract void DoInvokeResult(Response response);

		protected abstract void DoInvokeFault(CommandException exception);

		internal void InvokeResult(Response response) {
			DoInvokeResult(response);
		}

		internal void InvokeFault(CommandException exception) {
			DoInvokeFault(exception);
		}
	}
}
