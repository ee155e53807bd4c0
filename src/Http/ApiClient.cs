/*
 * Sends GET and JSON POST requests through one HttpClient created at construction, copying the
 * caller's headers onto each request. Both calls go through SendAsync, which throws for a
 * non-success status, so GetAsync only deserializes bodies of successful replies and PostJsonAsync
 * discards the reply body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using zenraLix.Extensions;
using Newtonsoft.Json;

namespace zenraLix.Http
{
    /// <summary>
    /// Sends JSON requests with Newtonsoft.Json; a reply with a non-success status throws
    /// HttpRequestException.
    /// </summary>
    public class ApiClient : IApiClient
    {
        private readonly HttpClient m_httpClient;

        public ApiClient()
        {
            m_httpClient = HttpClientFactory.Create();
        }

        public async Task<T> GetAsync<T>(Uri uri, IDictionary<string, string> headers)
        {
            var response = await SendAsync(new HttpRequestMessage(HttpMethod.Get, uri), headers);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public async Task PostJsonAsync(Uri uri, object payload, IDictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json")
            };

            await SendAsync(request, headers);
        }

        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, IDictionary<string, string> headers)
        {
            request.Headers.TryCopyFrom(headers);

            var response = await m_httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();

            return response;
        }
    }
}
