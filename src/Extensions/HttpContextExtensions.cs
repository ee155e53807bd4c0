/*
 * Reads a correlation id from the X-ACTIVITY-ID request header and echoes it on the response,
 * generating a new GUID when the header is missing or unparsable.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System;

namespace zenraLix.Extensions
{
    public static class HttpContextExtensions
    {
        public static bool TryParseActivityId(this HttpContext context, out Guid activityId)
        {
            activityId = Guid.Empty;
            // Only the first header value is parsed. When parsing fails, activityId is left as
            // Guid.Empty.
            return context.Request.Headers.TryGetValue("X-ACTIVITY-ID", out StringValues rawValue) && Guid.TryParse(rawValue[0], out activityId);
        }

        public static void SetActivityId(this HttpContext context, out Guid activityId)
        {
            if (!context.TryParseActivityId(out activityId))
            {
                activityId = Guid.NewGuid();
            }

            // Call this at most once per response, since Add rejects a key that is already
            // present.
            context.Response.Headers.Add("X-ACTIVITY-ID", activityId.ToString());
        }
    }
}
