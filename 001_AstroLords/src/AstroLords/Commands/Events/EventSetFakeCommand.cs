/*
 * Parameterless command that sends its command id plus whatever the base class adds.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands.Events {
    public class EventSetFakeCommand : TimeoutCommand {
        public EventSetFakeCommand() : base((int)ServerCommand.EventSetFake) {
        }
    }
}
