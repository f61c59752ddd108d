/*
 * Carries a failed service call, optionally wrapping a CommandException, and chooses the text
 * shown for it.
 */
using System;
using AstroLords.Commands;
using Assets.Scripts.AstroLords.Extensions;

namespace AstroLords.Services
{
    public sealed class ServiceException : Exception
    {
        public ServiceException( string message ) : base( message ) { }

        public ServiceException( string message, CommandException innerException ) : base( message, innerException ) { }

        public CommandException commandException { get { return InnerException as CommandException; } }

        /// <summary>
        /// An ApplyCommandException inside gives its full ToString. Otherwise it uses the inner
        /// message, or the base text when there is no inner exception or its message is empty.
        /// </summary>
        public override string ToString()
        {
            if (InnerException is ApplyCommandException)
            {
                return InnerException.ToString();
            }

            string message = InnerException != null ? InnerException.Message : null;
            return string.IsNullOrEmpty( message ) ? base.ToString() : message;
        }
    }
}
