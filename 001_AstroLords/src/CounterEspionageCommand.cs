/*
 * Starts counter-espionage at a base by sending the base id, the number of spies and the other
 * user's name, all fixed at construction.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

// ReSharper disable once CheckNamespace
public class CounterEspionageCommand : TimeoutCommand
{
    public readonly long baseId;
    public readonly int spies;
    public readonly string interactingUserName;

    public CounterEspionageCommand(long baseId, int spies, string interactingUserName)
        : base((int) ServerCommand.CounterEspionage)
    {
        this.baseId = baseId;
        this.spies = spies;
        this.interactingUserName = interactingUserName;
    }

    protected override void DoPrepareRequest(CommandData data)
    {
        data.SetLong("baseId", baseId);
        data.SetInt("spies", spies);
        data.SetString("interactingUserName", interactingUserName);
    }
}
