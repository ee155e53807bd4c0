/*
 * Wraps one HttpClient per instance for fetching remote resources. A GET request returns either
 * the body stream, with optional extra request headers, or the body as Base64. A HEAD request
 * reads the size or the content headers without downloading the body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using zenraLix.Http.Api;

namespace zenraLix.Api
{
    /// <summary>
    /// The purpose of this is to Encapsulate logic for checking things like
    /// file size without a download
    /// </summary>
    public class WebResourceClient : IWebResourceClient
    {
        /// <summary>
        /// Created once in the constructor and shared by every call on this instance.
        /// </summary>
        private readonly HttpClient m_httpClient;

        public WebResourceClient()
        {
            m_httpClient = HttpClientFactory.Create();
        }

        /// <summary>
        /// The handler is placed in the client's pipeline, which lets callers add behaviour or
        /// substitute responses.
        /// </summary>
        public WebResourceClient(DelegatingHandler handler)
        {
            m_httpClient = HttpClientFactory.Create(handler);
        }

        public async Task<System.IO.Stream> GetResourceStreamAsync(System.Uri resourceUri, IDictionary<string, string> headers = null)
        {
            var httpRequest = new HttpRequestMessage
            {
                RequestUri = resourceUri,
                Method = HttpMethod.Get
            };

            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    // HttpRequestHeaders.Add validates names, so a content header such as
                    // Content-Type passed here throws.
                    httpRequest.Headers.Add(header.Key, header.Value);
                }
            }
            // The status code is not checked, so an error response's body is returned as the
            // stream.
            var httpResponse = await m_httpClient.SendAsync(httpRequest);
            return await httpResponse.Content.ReadAsStreamAsync();
        }

        public async Task<string> GetBase64StringAsync(System.Uri resourceUri)
        {
            // GetByteArrayAsync throws HttpRequestException for a non-success status.
            var content = await m_httpClient.GetByteArrayAsync(resourceUri);
            return System.Convert.ToBase64String(content);
        }

        public async Task<long> GetByteCountAsync(System.Uri resourceUri)
        {
            var response = await SendHttpHeadRequest(resourceUri);
            // When the server sends no Content-Length, the result is 0.
            return response.Content.Headers.ContentLength.GetValueOrDefault();

        }

        public async Task<Dictionary<string, IEnumerable<string>>> GetResponseContentHeaders(System.Uri resourceUri)
        {
            var response = await SendHttpHeadRequest(resourceUri);
            // Only content headers such as Content-Type and Content-Length are included; general
            // response headers are not.
            return response.Content.Headers.ToDictionary(l => l.Key, k => k.Value);
        }

        private async Task<HttpResponseMessage> SendHttpHeadRequest(System.Uri resourceUri)
        {
            var httpRequest = new HttpRequestMessage
            {
                RequestUri = resourceUri,
                Method = HttpMethod.Head
            };

            return await m_httpClient.SendAsync(httpRequest);
        }
    }
}
