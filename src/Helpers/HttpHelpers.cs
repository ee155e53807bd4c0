using System.Collections.Generic;

namespace zenraLix.Helpers
{
    /// <summary>
    /// Http helper class
    /// </summary>
    public static class HttpHelpers
    {
        /// <summary>
        /// Gets the accept application json header.
        /// </summary>
        /// <returns>Common request header</returns>
        public static IDictionary<string, string> GetAcceptApplicationJsonHeader() =>
            new Dictionary<string, string> { { "Accept", "application/json" } };
    }
}
