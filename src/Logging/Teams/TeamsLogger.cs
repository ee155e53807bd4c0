/*
 * Sends error-level log entries to a Teams webhook URI as message cards. Log formats the entry,
 * wraps it in a TeamsAlertContext and frames that as a card through MessageExtensions. It then
 * posts the card with the injected API client and blocks until the post finishes.
 */
using zenraLix.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace zenraLix.Logging.Teams
{
    public class TeamsLogger : ILogger, ITeamsLogger
    {
        private const string ErrorSummary = "Error in Event Notification";
        private readonly IApiClient m_client;
        private readonly Uri m_microsoftTeamsUrl;

        public TeamsLogger(Uri microsoftTeamsUrl, IApiClient client)
        {
            m_microsoftTeamsUrl = microsoftTeamsUrl;
            m_client = client;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            throw new NotSupportedException();
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            throw new NotSupportedException();
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // LogLevel values below Error return at once, so only Error, Critical and None reach
            // Teams.
            if (logLevel < LogLevel.Error)
                return;

            string summary = ErrorSummary;
            string themeColor = "a30200";
            string activityTitle = ErrorSummary;
            string messageText = string.Empty;
            Dictionary<string, string> additionalHeaders = new Dictionary<string, string>() { { "Accept", "application/json" }};
            // Exception holds whatever the caller's formatter produces, and EventContext holds the
            // state serialized as JSON.
            var teamsAlertContext = new TeamsAlertContext { Exception = formatter(state, exception), EventContext = JsonConvert.SerializeObject(state) };

            var message = new Message().FrameMessage(teamsAlertContext, summary, activityTitle, themeColor, messageText);
            try
            {
                // Running the post on the thread pool and waiting on it keeps Log synchronous. A
                // failed post surfaces as AggregateException and is dropped here, so it does not
                // reach the logging caller.
                Task.Run(() => m_client.PostJsonAsync(m_microsoftTeamsUrl, message, additionalHeaders)).Wait();
            }
            catch (AggregateException)
            {
            }
        }
    }
}
