/*
 * Posts Email objects as JSON to a send endpoint derived from configuration, and wraps any failure
 * with the target URI.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using zenraLix.Configuration;
using zenraLix.Helpers;
using zenraLix.Http;
using zenraLix.Services.Contracts;
using Microsoft.Extensions.Options;

namespace zenraLix.Services
{
    public class EmailService : IEmailService
    {
        private readonly IApiClient m_apiClient;
        private readonly Uri m_sendEmailEndpoint;
        private readonly IDictionary<string, string> m_applicationJsonHeader;
        
        public EmailService(IOptions<EmailServiceConfiguration> emailConfiguration, IApiClient apiClient)
        {
            var url = emailConfiguration?.Value?.EmailServiceApi
                      ?? throw new ArgumentNullException(nameof(emailConfiguration), "EmailServiceApi is not defined");

            // The fixed API path is appended directly to the configured base, so a base ending in
            // a slash produces a double slash before "api".
            m_sendEmailEndpoint = new Uri(url + "/api/v1/email");
            m_apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient), "Client is null");
            // The header dictionary is built once and reused for every send.
            m_applicationJsonHeader = HttpHelpers.GetAcceptApplicationJsonHeader();
        }

        public async Task SendEmailAsync(Email email)
        {
            try
            {
                await m_apiClient.PostJsonAsync(m_sendEmailEndpoint, email, m_applicationJsonHeader);
            }
            catch (Exception e)
            {
                // Every exception from the post, of any type, is rethrown as
                // InvalidOperationException naming the endpoint, with the original kept as the
                // inner exception.
                throw new InvalidOperationException($"Call to {m_sendEmailEndpoint.AbsoluteUri} failed", e);
            }
        }
    }
}
