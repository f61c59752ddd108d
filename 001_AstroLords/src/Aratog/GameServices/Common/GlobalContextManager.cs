using System;
using Aratog.GameServices.Logging;

namespace Aratog.GameServices.Common
{
    /// <summary>
    /// Holds what the whole application shares: the log manager that gives every logger.
    /// </summary>
    public static class GlobalContextManager
    {
        private static ILogManager _logManager;

        public static void SetLogManager(ILogManager logManager)
        {
            _logManager = logManager;
        }

        public static ILogger GetLogger(Type type)
        {
            return _logManager.GetLogger(type);
        }
    }
}
