/*
 * Marks a failure while applying a command and keeps the command data and the command that caused
 * it.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Commands {
    public class ApplyCommandException : CommandException {
        public ApplyCommandException(string message, CommandData data, Command command)
            : base(message, data, command) {
        }

        public ApplyCommandException(string message, Exception exception, CommandData data, Command command)
            : base(message, exception, data, command) {
        }

        public override string ToString() {
            // When another exception is wrapped, its message is reported instead of this one's,
            // and no stack trace is included.
            return InnerException == null ? Message : InnerException.Message;
        }
    }
}
