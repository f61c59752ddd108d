/*
 * Answers a treaty offer from another user. The user's name goes as interactingUserName and the
 * answer as the accepted boolean, which is true to accept.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

// ReSharper disable once CheckNamespace
public sealed class UnionRespondToOfferCommand : TimeoutCommand {
	public readonly string interactingUserName;
	public readonly bool accept;

    public UnionRespondToOfferCommand(string interactingUserName, bool accepted) : base((int)ServerCommand.DiplomacyReplyTreaty)
	{
		this.interactingUserName = interactingUserName;
		// The accepted parameter is stored in the field named accept.
		accept = accepted;
	}

	protected override void DoPrepareRequest(CommandData data) {
		data.SetString("interactingUserName", interactingUserName);
		data.SetBool("accepted", accept);
	}
}
