/*
 * Exception for a failed command. It can carry the reply data and the command that was sent, and
 * its ToString prefers the inner exception's message.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
    using System;

    public class CommandException : Exception
    {
		public readonly CommandData data;
        private readonly Command _command;
		public CommandException() { }
        public CommandException(string message) : base(message) { }
        public CommandException(string message, Exception exception) : base(message, exception) { }
		public CommandException(string message, CommandData data, Command command) : base(message){
			this.data = data;
            _command = command;
		}
        public CommandException(string message, Exception exception, CommandData data, Command command)
            : base(message, exception)
        {
            this.data = data;
            _command = command;
        }
        /// <summary>
        /// Returns null when no command was stored or when the stored command is not of type T.
        /// </summary>
        public T getCommand<T>() where T: Command
        {
            return _command == null ? null: _command as T;
        }

        public override string ToString()
        {
            // Example: a wrapped parse error with message X gives X; with no inner exception, or
            // an empty inner message, the standard exception text is returned.
            var innerMessage = InnerException == null ? null : InnerException.Message;
            if (string.IsNullOrEmpty(innerMessage))
                return base.ToString();
            return innerMessage;
        }
    }
}
