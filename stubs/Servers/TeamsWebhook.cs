/*
 * Stands in for a Teams incoming webhook at /teams/webhook: POST stores the posted message card,
 * and GET lists what was received.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Servers
{
    public static class TeamsWebhook
    {
        public static void MapTeamsWebhook(this WebApplication app)
        {
            var received = new ConcurrentQueue<JsonObject>();

            app.MapPost("/teams/webhook", (JsonObject card) =>
            {
                received.Enqueue(card);
                return Results.Ok();
            });

            app.MapGet("/teams/webhook", () => received);
        }
    }
}
