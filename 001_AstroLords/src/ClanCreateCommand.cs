/*
 * Creates a clan with the given name by adding just a name field to the request.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

public sealed class ClanCreateCommand : TimeoutCommand {

    public readonly string name;

    public ClanCreateCommand(string name) : base((int)ServerCommand.ClanCreate)
	{
        this.name = name;
        
	}

	protected override void DoPrepareRequest(CommandData data)
	{
        data.SetString("name", name);
	}
}
