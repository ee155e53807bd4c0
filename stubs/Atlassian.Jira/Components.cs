/*
 * Stand-in for the project component part of the Atlassian.SDK package, which no registry serves
 * here: a project's components through the Jira REST API v2.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Atlassian.Jira
{
    /// <summary>
    /// Lists, creates and deletes a project's components: each call builds a REST path or JSON body
    /// and hands it to the Jira client, which parses the reply into these plain types.
    /// </summary>
    public interface IProjectComponentService
    {
        Task<IEnumerable<ProjectComponent>> GetComponentsAsync(string projectKey);

        Task<ProjectComponent> CreateComponentAsync(ProjectComponentCreationInfo projectComponent);

        Task DeleteComponentAsync(string componentId);
    }

    public class ProjectComponent
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ProjectComponentCreationInfo
    {
        public ProjectComponentCreationInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ProjectKey { get; set; }
    }

    internal class ProjectComponentService : IProjectComponentService
    {
        private readonly Jira m_jira;

        public ProjectComponentService(Jira jira)
        {
            m_jira = jira;
        }

        public async Task<IEnumerable<ProjectComponent>> GetComponentsAsync(string projectKey)
        {
            var components = await m_jira.SendAsync(HttpMethod.Get, "project/" + projectKey + "/components");
            return components.ToObject<List<ProjectComponent>>();
        }

        public async Task<ProjectComponent> CreateComponentAsync(ProjectComponentCreationInfo projectComponent)
        {
            var created = await m_jira.SendJsonAsync(HttpMethod.Post, "component",
                new { name = projectComponent.Name, project = projectComponent.ProjectKey });
            return created.ToObject<ProjectComponent>();
        }

        public Task DeleteComponentAsync(string componentId)
        {
            return m_jira.SendAsync(HttpMethod.Delete, "component/" + componentId);
        }
    }
}
