/*
 * Requests the player's diplomatic relations; the reply is returned in the base Response with no
 * extra parsing.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

// ReSharper disable once CheckNamespace
public sealed class GetDiplomacyCommand : AstroLords.Commands.TimeoutCommand
{
    public GetDiplomacyCommand() : base((int)Astrolords.Datatypes.ServerCommand.DiplomacyGetRelations)
    {
    }

    protected override Response DoProcessResponse(CommandData data)
    {
        return base.DoProcessResponse(data);
    }
}
