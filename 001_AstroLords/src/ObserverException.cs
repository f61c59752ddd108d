/*
 * Exception type for observer code, with the three standard Exception constructors passed to the
 * base.
 */
using System;

public sealed class ObserverException : Exception
{
	public ObserverException() : base()
	{
	}

	public ObserverException(string message) : base(message)
	{
	}

	public ObserverException(string message, Exception innterException) : base(message, innterException)
	{
	}
}
