/*
 * Stand-in for the issue part of the Atlassian.SDK package, which no registry serves here: issues
 * and their attachments through the Jira REST API v2.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Atlassian.Jira
{
    /// <summary>
    /// Creates and deletes issues and reads or uploads their attachments. Each call turns the issue
    /// key or the issue's fields into a REST path or JSON body and hands it to the Jira client,
    /// which sends the request and parses the reply; creating an issue gives back its key.
    /// </summary>
    public interface IIssueService
    {
        Task<string> CreateIssueAsync(Issue issue);

        Task DeleteIssueAsync(string issueKey);

        Task<IEnumerable<Attachment>> GetAttachmentsAsync(string issueKey);

        Task AddAttachmentsAsync(string issueKey, params UploadAttachmentInfo[] attachments);
    }

    public class Issue
    {
        internal Issue(string projectKey)
        {
            ProjectKey = projectKey;
        }

        public string ProjectKey { get; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public List<string> Components { get; } = new List<string>();
    }

    public class Attachment
    {
        public string Id { get; set; }
        public string FileName { get; set; }
    }

    public class UploadAttachmentInfo
    {
        public UploadAttachmentInfo(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        public byte[] Data { get; }
    }

    internal class IssueService : IIssueService
    {
        private readonly Jira m_jira;

        public IssueService(Jira jira)
        {
            m_jira = jira;
        }

        public async Task<string> CreateIssueAsync(Issue issue)
        {
            var fields = new
            {
                project = new { key = issue.ProjectKey },
                summary = issue.Summary,
                description = issue.Description,
                issuetype = new { name = issue.Type },
                components = issue.Components.Select(name => new { name })
            };

            var created = await m_jira.SendJsonAsync(HttpMethod.Post, "issue", new { fields });
            return (string)created["key"];
        }

        public Task DeleteIssueAsync(string issueKey)
        {
            return m_jira.SendAsync(HttpMethod.Delete, "issue/" + issueKey);
        }

        public async Task<IEnumerable<Attachment>> GetAttachmentsAsync(string issueKey)
        {
            var issue = await m_jira.SendAsync(HttpMethod.Get, "issue/" + issueKey + "?fields=attachment");

            return issue["fields"]["attachment"]
                .Select(a => new Attachment { Id = (string)a["id"], FileName = (string)a["filename"] })
                .ToList();
        }

        public Task AddAttachmentsAsync(string issueKey, params UploadAttachmentInfo[] attachments)
        {
            var content = new MultipartFormDataContent();
            foreach (var attachment in attachments)
            {
                content.Add(new ByteArrayContent(attachment.Data), "file", attachment.Name);
            }

            return m_jira.SendAsync(HttpMethod.Post, "issue/" + issueKey + "/attachments", content);
        }
    }
}
