using System;
using Aratog.GameServices.Contextual;
using Aratog.GameServices.Logging;

namespace Aratog.GameServices.Common
{
    /// <summary>
    /// Holds what the whole application shares: the log manager that gives every logger, and the
    /// current global context whose services the rest of the client gets.
    /// </summary>
    public static class GlobalContextManager
    {
        private static ILogManager _logManager;

        /// <summary>
        /// The context of the running application: set when the application has initialised it,
        /// null before the start and after the stop.
        /// </summary>
        public static IGlobalContext Current { get; private set; }

        public static void SetLogManager(ILogManager logManager)
        {
            if (logManager == null)
            {
                throw new ArgumentNullException("logManager");
            }

            _logManager = logManager;
        }

        public static ILogger GetLogger(Type type)
        {
            if (_logManager == null)
            {
                throw new InvalidOperationException("No log manager is set; call SetLogManager first");
            }

            return _logManager.GetLogger(type);
        }

        internal static void SetCurrent(IGlobalContext context)
        {
            Current = context;
        }
    }
}
