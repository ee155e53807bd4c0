/*
 * Creates and manages Jira bug tickets through the Atlassian.Jira REST client, using the
 * configured board as the project key for both issues and components. CreateBugTicketAsync builds
 * an unsaved issue, maps tags to project components (creating any the project lacks) and creates
 * the issue. It then uploads attachments using the returned id. The other public methods pass
 * straight through to the issue and component services.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Atlassian.Jira;
using zenraLix.Configuration;
using zenraLix.Extensions;
using zenraLix.Integrations.Ticketing;
using zenraLix.Integrations.Ticketing.Atlassian.Jira;
using zenraLix.Services.Contracts;
using Microsoft.Extensions.Options;

namespace zenraLix.Services
{
    public class JiraService : ITicketingService
    {
        private readonly Jira m_restClient;
        private readonly IIssueService m_issueService;
        private readonly IProjectComponentService m_componentService;
        private readonly string m_board;

        public JiraService(IOptions<JiraServiceConfiguration> jiraConfig)
        {
            // Validation runs before any configuration value is read, so a null Value is reported
            // as ArgumentException and not as a NullReferenceException below.
            ValidateConfiguration(jiraConfig);
            
            m_board = jiraConfig.Value.Board;
            m_restClient = Jira.CreateRestClient(jiraConfig.Value.Url, jiraConfig.Value.Username, jiraConfig.Value.Password);
            m_issueService = m_restClient.Issues;
            m_componentService = m_restClient.Components;
        }

        public async Task<Ticket> CreateBugTicketAsync(BugTicketCreationOptions ticket)
        {
            var issue = BuildIssue(ticket);

            // Components must be on the issue before CreateIssueAsync sends it, and attachments
            // need the id, so they come after creation. If a later step throws, earlier effects
            // such as newly created components remain.
            await AddTagsToIssueAsync(issue, ticket.Tags);
            
            var issueId = await m_issueService.CreateIssueAsync(issue);
            
            await AddAttachmentsAsync(issueId, ticket.Attachments);

            return new Ticket
            {
                Id = issueId
            };
        }

        public async Task DeleteTicketAsync(string ticketId)
        {
            await m_issueService.DeleteIssueAsync(ticketId);
        }

        public async Task<IEnumerable<Attachment>> GetAttachmentsAsync(string ticketId)
        {
            return await m_issueService.GetAttachmentsAsync(ticketId);
        }

        public async Task<IEnumerable<ProjectComponent>> GetComponentsAsync(string projectKey)
        {
            return await m_componentService.GetComponentsAsync(projectKey);
        }

        public async Task DeleteComponentAsync(string componentId)
        {
            await m_componentService.DeleteComponentAsync(componentId);
        }

        private void ValidateConfiguration(IOptions<JiraServiceConfiguration> jiraConfig)
        {
            // Rejects a null Value, or any of the four settings that fails the IsNullOrEmpty
            // check.
            if (jiraConfig.Value == null
                || jiraConfig.Value.Url.IsNullOrEmpty()
                || jiraConfig.Value.Username.IsNullOrEmpty()
                || jiraConfig.Value.Password.IsNullOrEmpty()
                || jiraConfig.Value.Board.IsNullOrEmpty())
            {
                throw new System.ArgumentException("JiraServiceConfiguration is not defined", nameof(jiraConfig));
            }
        }

        private Issue BuildIssue(BugTicketCreationOptions ticket)
        {
            // Builds a local issue for the board's project; it is sent later by CreateIssueAsync
            // in CreateBugTicketAsync.
            var issue = m_restClient.CreateIssue(m_board);
            issue.Summary = ticket.Title;
            issue.Description = ticket.Description;
            issue.Type = JiraIssueType.Bug.ToString();

            return issue;
        }

        private async Task AddTagsToIssueAsync(Issue issue, IEnumerable<string> tags)
        {
            if (tags.IsNullOrEmpty())
            {
                return;
            }

            // Fetched once per ticket, so every tag is checked against the same set, which
            // CreateComponentIfNotExistsAsync also updates.
            var componentNames = await GetExistingComponentNamesAsync();

            var issueComponents = issue.Components;

            foreach (var tag in tags)
            {
                await CreateComponentIfNotExistsAsync(componentNames, tag);

                // The tag keeps its original casing on the issue; for example, tags "UI" and "ui"
                // create at most one component.
                issueComponents.Add(tag);
            }
        }

        private async Task<HashSet<string>> GetExistingComponentNamesAsync()
        {
            var components = await m_componentService.GetComponentsAsync(m_board);

            var componentNames = new HashSet<string>();

            foreach (var component in components)
            {
                // Names are lower-cased so that matching against tags ignores case.
                componentNames.Add(component.Name.ToLower());
            }

            return componentNames;
        }

        private async Task CreateComponentIfNotExistsAsync(HashSet<string> componentNames, string tag)
        {
            if (componentNames.Contains(tag.ToLower()))
            {
                return;
            }

            await m_componentService.CreateComponentAsync(new ProjectComponentCreationInfo(tag)
            {
                ProjectKey = m_board
            });

            // Recording the new name stops a repeated tag in the same call from creating the
            // component a second time.
            componentNames.Add(tag.ToLower());
        }

        private async Task AddAttachmentsAsync(string issueId, IEnumerable<TicketAttachment> attachments)
        {
            if (attachments.IsNullOrEmpty())
            {
                return;
            }

            // Each attachment becomes an upload descriptor, and all of them are sent in one call.
            var attachmentInfo = attachments
                    .Select(a => new UploadAttachmentInfo(a.Name, a.Data))
                    .ToArray();

            await m_issueService.AddAttachmentsAsync(issueId, attachmentInfo);
        }
    }
}
