/*
 * Guards an action with HTTP Basic credentials. It reads the Authorization header, decodes the
 * Base64 user:password pair and passes both parts to the authentication provider. A missing or
 * malformed header, or rejected credentials, end the request through OnAuthenticationFailure,
 * which replies 403 unless a subclass overrides it. The action proceeds only when parsing and the
 * provider check both succeed.
 */
using zenraLix.Extensions;
using zenraLix.Providers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace zenraLix.Api.Filters
{
    public class BasicAuthenticationFilterAttribute : ActionFilterAttribute
    {
        private readonly IAuthenticationProvider m_authenticationProvider;
        private readonly ILogger<BasicAuthenticationFilterAttribute> m_logger;

        public BasicAuthenticationFilterAttribute(
            IAuthenticationProvider authenticationProvider,
            ILogger<BasicAuthenticationFilterAttribute> logger = null)
        {
            m_authenticationProvider = authenticationProvider;
            // The logger is optional, and every log call uses ?. so that a null logger simply
            // skips logging.
            m_logger = logger;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            m_logger?.LogInformation($"Executing basic authentication filter for {context.HttpContext.Request.Path}.");

            // A missing header yields an empty string here, not null.
            var authorizationHeader = context.HttpContext.Request.Headers["Authorization"].ToString();
            m_logger?.LogInformation($"The authorization header is {(authorizationHeader.IsNullOrEmpty() ? "missing" : "present")}.");

            if (!TryParseHeader(authorizationHeader, out var parsedCredentials))
            {
                m_logger?.LogError("The authentication header parsing was unsuccessful.");
                // Setting context.Result short-circuits the pipeline, so the action itself does
                // not run.
                OnAuthenticationFailure(context);
                return;
            }

            var username = parsedCredentials[0];
            var password = parsedCredentials[1];

            bool isAuthenticated = m_authenticationProvider.IsAuthenticated(username, password);

            if (!isAuthenticated)
            {
                m_logger?.LogError("Message authentication was unsuccessful.");
                OnAuthenticationFailure(context);
                return;
            }

            base.OnActionExecuting(context);
        }

        protected virtual void OnAuthenticationFailure(ActionExecutingContext context)
        {
            context.Result = new StatusCodeResult(403);
        }

        private bool TryParseHeader(string header, out string[] credentials)
        {
            credentials = new string[0];

            // StartsWith is case-sensitive, so only the exact "Basic " prefix passes.
            if (header.IsNullOrEmpty() || !header.StartsWith("Basic "))
            {
                return false;
            }

            // This leaves only the encoded part, so "Basic abc=" becomes "abc=".
            string encodedUsernamePassword = Regex.Replace(header, "Basic ", string.Empty, RegexOptions.IgnoreCase);

            try
            {
                // Invalid Base64 throws FormatException, which the catch below logs before the
                // method returns false.
                var decodedBytes = Convert.FromBase64String(encodedUsernamePassword);

                credentials = Encoding.UTF8
                                      .GetString(decodedBytes)
                                      .Split(':');

                // Exactly one colon is required. "user:pass" splits into two parts and passes,
                // "a:b:c" splits into three and fails, and ":" gives two empty strings and passes.
                return credentials.Length == 2;
            }
            catch (Exception e)
            {
                m_logger?.LogError($"Authorization header parsing error: {e.Message}");
            }

            return false;
        }
    }
}
