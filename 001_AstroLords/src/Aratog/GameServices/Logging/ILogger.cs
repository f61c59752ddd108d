using System;

namespace Aratog.GameServices.Logging
{
    /// <summary>
    /// Writes messages of one level each. The message is passed as a builder, so a logger that
    /// drops a level need not pay for building its text.
    /// </summary>
    public interface ILogger
    {
        void Debug(Func<string> buildMessageHandler);

        void Info(Func<string> buildMessageHandler);

        void Warning(Func<string> buildMessageHandler);

        void Error(Func<string> buildMessageHandler);

        void Error(Func<string> buildMessageHandler, Exception exception);
    }
}
