/*
 * Stands in for the Jira REST API v2 under /jira/rest/api/2, as far as the Atlassian.Jira stand-in
 * calls it: issues with their components and attachments, and project components. Basic
 * credentials are checked against Jira:Username and Jira:Password of the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Stubs.Servers
{
    public static class JiraApi
    {
        private record Component(int Id, string Project, string Name);

        private record Attachment(int Id, string FileName, byte[] Data);

        private record Issue(string Key, string Summary, string Description, string Type, List<Component> Components, List<Attachment> Attachments);

        public static void MapJira(this WebApplication app)
        {
            var sync = new object();
            var issues = new Dictionary<string, Issue>(StringComparer.OrdinalIgnoreCase);
            var issueCounts = new Dictionary<string, int>();
            var components = new Dictionary<int, Component>();
            var nextId = 10000;

            var configuration = app.Configuration;
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(configuration["Jira:Username"] + ":" + configuration["Jira:Password"]));
            var jira = app.MapGroup("/jira/rest/api/2");
            jira.AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization.ToString() == "Basic " + credentials ? await next(context) : Results.Unauthorized());

            jira.MapPost("/issue", (JsonObject body) =>
            {
                var fields = body["fields"];
                var project = (string)fields?["project"]?["key"];
                var summary = (string)fields?["summary"];
                var type = (string)fields?["issuetype"]?["name"];
                if (string.IsNullOrEmpty(project) || string.IsNullOrEmpty(summary) || string.IsNullOrEmpty(type))
                {
                    return Error("The project, summary and issue type are required.");
                }

                var names = fields["components"]?.AsArray().Select(c => (string)c["name"]) ?? Enumerable.Empty<string>();
                lock (sync)
                {
                    var issueComponents = names.Select(name => components.Values.FirstOrDefault(c => c.Project == project
                        && c.Name.Equals(name, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (issueComponents.Contains(null))
                    {
                        return Error("Every component must exist in the project.");
                    }

                    issueCounts[project] = issueCounts.GetValueOrDefault(project) + 1;
                    var key = project + "-" + issueCounts[project];
                    issues[key] = new Issue(key, summary, (string)fields["description"], type, issueComponents, new List<Attachment>());

                    // Real Jira also returns a self link in this reply; this stub gives only id
                    // and key.
                    return Results.Created("/jira/rest/api/2/issue/" + key, new { id = (nextId++).ToString(), key });
                }
            });

            jira.MapGet("/issue/{key}", (string key) =>
            {
                lock (sync)
                {
                    if (!issues.TryGetValue(key, out var issue))
                    {
                        return Results.NotFound();
                    }

                    // Real Jira also returns the issue's id and self link and many more fields;
                    // this stub returns the key and only the listed fields.
                    return Results.Json(new
                    {
                        key = issue.Key,
                        fields = new
                        {
                            summary = issue.Summary,
                            description = issue.Description,
                            issuetype = new { name = issue.Type },
                            components = issue.Components.Select(ToJson),
                            attachment = issue.Attachments.Select(ToJson)
                        }
                    });
                }
            });

            jira.MapDelete("/issue/{key}", (string key) =>
            {
                lock (sync)
                {
                    return issues.Remove(key) ? Results.NoContent() : Results.NotFound();
                }
            });

            // Real Jira rejects attachment uploads that lack the X-Atlassian-Token: no-check
            // header; this stub does not check it.
            jira.MapPost("/issue/{key}/attachments", async (string key, HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var uploaded = new List<Attachment>();
                foreach (var file in form.Files)
                {
                    using var data = new MemoryStream();
                    await file.CopyToAsync(data);
                    lock (sync)
                    {
                        uploaded.Add(new Attachment(nextId++, file.FileName, data.ToArray()));
                    }
                }

                lock (sync)
                {
                    if (!issues.TryGetValue(key, out var issue))
                    {
                        return Results.NotFound();
                    }

                    issue.Attachments.AddRange(uploaded);
                    return Results.Json(uploaded.Select(ToJson));
                }
            });

            // Real Jira answers 404 for a project that does not exist; this stub returns an empty
            // list.
            jira.MapGet("/project/{key}/components", (string key) =>
            {
                lock (sync)
                {
                    return Results.Json(components.Values.Where(c => c.Project == key).Select(ToJson).ToList());
                }
            });

            jira.MapPost("/component", (JsonObject body) =>
            {
                var name = (string)body["name"];
                var project = (string)body["project"];
                lock (sync)
                {
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(project)
                        || components.Values.Any(c => c.Project == project && c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Error("A component needs a project and a name that the project does not hold yet.");
                    }

                    var component = new Component(nextId++, project, name);
                    components[component.Id] = component;
                    return Results.Created("/jira/rest/api/2/component/" + component.Id, ToJson(component));
                }
            });

            jira.MapDelete("/component/{id:int}", (int id) =>
            {
                lock (sync)
                {
                    return components.Remove(id) ? Results.NoContent() : Results.NotFound();
                }
            });
        }

        private static object ToJson(Component component)
        {
            return new { id = component.Id.ToString(), name = component.Name, project = component.Project };
        }

        private static object ToJson(Attachment attachment)
        {
            return new { id = attachment.Id.ToString(), filename = attachment.FileName, size = attachment.Data.Length };
        }

        private static IResult Error(string message)
        {
            return Results.BadRequest(new { errorMessages = new[] { message } });
        }
    }
}
