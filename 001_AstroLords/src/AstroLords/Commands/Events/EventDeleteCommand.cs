/*
 * Deletes events by id. The list is copied into an ArrayList under the events key only when the
 * request is prepared, so changes made to it before that are sent.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Commands.Events {
    public class EventDeleteCommand : TimeoutCommand {

        public readonly List<string> ids;

        public EventDeleteCommand(List<string> ids) : base((int)ServerCommand.EventDelete) {
            this.ids = ids;
        }

        protected override void DoPrepareRequest(CommandData data) {
            data.SetArray("events", new ArrayList(ids));
            base.DoPrepareRequest(data);
        }
    }
}
