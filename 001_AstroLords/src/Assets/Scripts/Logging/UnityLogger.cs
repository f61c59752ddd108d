/*
 * Sends game-services log calls to the Unity console, invoking each message delegate only inside
 * the method that writes it. The two-argument Error passes only the exception to LogException.
 */
using System;
using Aratog.GameServices.Logging;

using UnityDebug = UnityEngine.Debug;

namespace Assets.Scripts.Logging
{
    /// <summary>
    /// Logger created by <see cref="UnityLogManager"/>.
    /// </summary>
    public class UnityLogger : ILogger
    {
        public void Warning(Func<string> buildMessageHandler)
        {
            UnityDebug.LogWarning(buildMessageHandler.Invoke());
        }

        public void Info(Func<string> buildMessageHandler)
        {
            UnityDebug.Log(buildMessageHandler.Invoke());
        }

        public void Debug(Func<string> buildMessageHandler)
        {
            // isDebugBuild is true in the editor and in development builds, so release builds
            // never invoke the delegate here.
            if (UnityDebug.isDebugBuild)
            {
                UnityDebug.Log(buildMessageHandler.Invoke());
            }
        }

        public void Error(Func<string> buildMessageHandler)
        {
            UnityDebug.LogError(buildMessageHandler.Invoke());
        }

        public void Error(Func<string> buildMessageHandler, Exception exception)
        {
            UnityDebug.LogException(exception);
        }
    }
}
