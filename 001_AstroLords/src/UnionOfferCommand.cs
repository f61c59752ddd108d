/*
 * Offers a treaty to another user, whose name is sent as interactingUserName when the request is
 * prepared.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

// ReSharper disable once CheckNamespace
public sealed class UnionOfferCommand : TimeoutCommand {
	public readonly string interactingUserName;

	public UnionOfferCommand(string interactingUserName) : base((int)ServerCommand.DiplomacyOfferTreaty) {
		this.interactingUserName = interactingUserName;
	}

	protected override void DoPrepareRequest(CommandData data) {
		data.SetString("interactingUserName", interactingUserName);
	}
}
