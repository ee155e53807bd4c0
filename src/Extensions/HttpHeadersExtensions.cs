/*
 * Copies string header pairs into an HttpHeaders collection, with TryCopyFrom accepting a null
 * source as a no-op.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace zenraLix.Extensions
{
    public static class HttpHeadersExtensions
    {
        public static void TryCopyFrom(this HttpHeaders httpHeaders, IDictionary<string, string> sourceHttpHeaders)
        {
            if (sourceHttpHeaders != null)
            {
                httpHeaders.CopyFrom(sourceHttpHeaders);
            }
        }

        public static void CopyFrom(this HttpHeaders httpHeaders, IDictionary<string, string> sourceHttpHeaders)
        {
            foreach (KeyValuePair<string, string> header in sourceHttpHeaders)
            {
                // Add appends a value to an existing header instead of replacing it, and it throws
                // for a name that does not belong to this header collection.
                httpHeaders.Add(header.Key, header.Value);
            }
        }
    }
}
