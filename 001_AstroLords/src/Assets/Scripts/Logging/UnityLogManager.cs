using System;
using Aratog.GameServices.Logging;

namespace Assets.Scripts.Logging
{
    /// <summary>
    /// Log manager implemented using Unity Debug.Log* methods.
    /// </summary>
    public class UnityLogManager : ILogManager
    {
        public ILogger GetLogger(Type type)
        {
            // The type is ignored; every caller gets a separate, identical logger.
            return new UnityLogger();
        }
    }
}
