/*
 * Stands in for the e-mail service API: POST /api/v1/email stores the posted e-mail when it names
 * a sender and a recipient, and GET on the same path lists what was received.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Servers
{
    public static class EmailApi
    {
        public static void MapEmailApi(this WebApplication app)
        {
            var received = new ConcurrentQueue<JsonObject>();

            app.MapPost("/api/v1/email", (JsonObject email) =>
            {
                var recipients = email["recipients"]?["ToAddresses"] as JsonArray;
                if (string.IsNullOrEmpty((string)email["sender"]) || recipients == null || recipients.Count == 0)
                {
                    return Results.BadRequest(new { error = "An e-mail needs a sender and at least one recipient." });
                }

                received.Enqueue(email);
                return Results.Accepted();
            });

            app.MapGet("/api/v1/email", () => received);
        }
    }
}
