/*
 * Stand-in for the Atlassian.SDK package (namespace Atlassian.Jira), which no registry serves here.
 * Own code written from the calls of zenraLix's JiraService, with only the members it uses. Every
 * call is a request to the Jira REST API v2 under the given URL, with the given Basic credentials.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Atlassian.Jira
{
    public class Jira
    {
        private readonly HttpClient m_httpClient;

        private Jira(string url, string username, string password)
        {
            m_httpClient = new HttpClient { BaseAddress = new Uri(url.TrimEnd('/') + "/rest/api/2/") };
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
            m_httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);

            Issues = new IssueService(this);
            Components = new ProjectComponentService(this);
        }

        public IIssueService Issues { get; }

        public IProjectComponentService Components { get; }

        public static Jira CreateRestClient(string url, string username, string password)
        {
            return new Jira(url, username, password);
        }

        public Issue CreateIssue(string projectKey)
        {
            return new Issue(projectKey);
        }

        internal Task<JToken> SendJsonAsync(HttpMethod method, string path, object payload)
        {
            return SendAsync(method, path, new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json"));
        }

        internal async Task<JToken> SendAsync(HttpMethod method, string path, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.Add("X-Atlassian-Token", "no-check");

            var response = await m_httpClient.SendAsync(request);
            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Jira answered {(int)response.StatusCode} to {method} {path}: {body}");
            }

            return body.Length == 0 ? null : JToken.Parse(body);
        }
    }
}
