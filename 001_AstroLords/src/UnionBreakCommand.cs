/*
 * Breaks a treaty with another user, whose name is set at construction and sent as
 * interactingUserName in the request.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

// ReSharper disable once CheckNamespace
public sealed class UnionBreakCommand : TimeoutCommand {
	public readonly string interactingUserName;

	public UnionBreakCommand(string interactingUserName) : base((int)ServerCommand.DiplomacyBreakTreaty) {
		this.interactingUserName = interactingUserName;
	}

	protected override void DoPrepareRequest(CommandData data) {
		data.SetString("interactingUserName", interactingUserName);
	}
}
