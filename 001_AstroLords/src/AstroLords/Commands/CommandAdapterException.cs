/*
 * Sealed exception that carries a message and, optionally, an inner exception as the cause.
 */
using System;

namespace AstroLords.Commands {
	public sealed class CommandAdapterException : Exception {
		public CommandAdapterException(string message) : base(message) { }

		public CommandAdapterException(string message, Exception innerException) : base(message, innerException) { }
	}
}
