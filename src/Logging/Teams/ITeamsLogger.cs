/*
 * Logs entries to a chat channel using the same level, event, state, exception and formatter
 * parameters as ILogger.Log.
 */
using Microsoft.Extensions.Logging;
using System;

namespace zenraLix.Logging.Teams
{
    public interface ITeamsLogger
    {
        void Log<TState>(
            LogLevel logLevel,
            EventId eventId,
            TState state,
            Exception exception,
            Func<TState, Exception, string> formatter);
    }
}
