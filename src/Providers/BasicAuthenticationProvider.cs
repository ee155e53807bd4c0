/*
 * Checks a username and password against the configured basic-authentication credentials. The
 * signature overload of the interface is not supported by this class.
 */
using zenraLix.Configuration;
using zenraLix.Extensions;
using Microsoft.Extensions.Options;
using System;

namespace zenraLix.Providers
{
    public class BasicAuthenticationProvider : IAuthenticationProvider
    {
        private readonly BasicAuthenticationConfiguration m_basicAuthentication;

        public BasicAuthenticationProvider(IOptions<BasicAuthenticationConfiguration> basicAuthenticationOption)
        {
            m_basicAuthentication = basicAuthenticationOption.Value;
        }

        public bool IsAuthenticated(string message, string signature, string publicKey)
        {
            throw new NotSupportedException();
        }

        public bool IsAuthenticated(string username, string password)
        {
            // Input that fails the IsNullOrEmpty check returns false before any comparison with
            // the configured values.
            if (username.IsNullOrEmpty() || password.IsNullOrEmpty())
            {
                return false;
            }
            
            // Both values must equal the configured ones exactly, using ordinal, case-sensitive
            // string equality.
            return username == m_basicAuthentication.Username && password == m_basicAuthentication.Password;
        }
    }
}
