/*
 * Calls a JSON API: reads a GET reply as a given type, or posts a payload as JSON, each with the
 * given request headers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace zenraLix.Http
{
    public interface IApiClient
    {
        Task<T> GetAsync<T>(Uri uri, IDictionary<string, string> headers);

        Task PostJsonAsync(Uri uri, object payload, IDictionary<string, string> headers);
    }
}
