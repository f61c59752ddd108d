/*
 * Withdraws a treaty offer made to another user, sending that user's name as interactingUserName
 * in the request.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

// ReSharper disable once CheckNamespace
public sealed class UnionCancelOfferCommand : TimeoutCommand {
	public readonly string interactingUserName;

	public UnionCancelOfferCommand(string interactingUserName) : base((int)ServerCommand.DiplomacyCancelOffer) {
		this.interactingUserName = interactingUserName;
	}

	protected override void DoPrepareRequest(CommandData data) {
		data.SetString("interactingUserName", interactingUserName);
	}
}
