using System;

namespace Aratog.GameServices.Logging
{
    /// <summary>
    /// Gives the logger for a type. The application sets one log manager in
    /// <see cref="Aratog.GameServices.Common.GlobalContextManager"/> and every logger comes from it.
    /// </summary>
    public interface ILogManager
    {
        ILogger GetLogger(Type type);
    }
}
