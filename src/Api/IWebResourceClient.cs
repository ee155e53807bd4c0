/*
 * Fetches remote resources by URI as Base64 text, as a stream with optional request headers, as a
 * byte count, or as their response content headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace zenraLix.Api
{
    public interface IWebResourceClient
    {
        Task<string> GetBase64StringAsync(Uri resourceUri);

        Task<Stream> GetResourceStreamAsync(Uri resourceUri, IDictionary<string, string> headers = null);

        Task<long> GetByteCountAsync(Uri resourceUri);

        Task<Dictionary<string, IEnumerable<string>>> GetResponseContentHeaders(Uri resourceUri);
    }
}
