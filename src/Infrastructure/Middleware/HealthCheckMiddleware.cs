/*
 * Gates every request on the registered health checks, which run again before each request. Unless
 * the combined status is Healthy, the request gets a 503 with a JSON error body instead of
 * reaching the rest of the pipeline.
 */
using System.Dynamic;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using System.Threading.Tasks;
using zenraLix.Http.Api;
using Newtonsoft.Json;
using System;
using Formatting = Newtonsoft.Json.Formatting;

namespace zenraLix.Infrastructure.Middleware
{
    public class HealthCheckMiddleware
    {
        private readonly RequestDelegate m_requestDelegate;
        private readonly HealthCheckService m_healthCheckService;

        public HealthCheckMiddleware(RequestDelegate requestDelegate, HealthCheckService healthCheckService)
        {
            m_requestDelegate = requestDelegate;
            m_healthCheckService = healthCheckService;
        }

        public async Task Invoke(HttpContext context)
        {
            var healthCheckResult = await m_healthCheckService.CheckHealthAsync();

            // Degraded counts as unavailable here, not only Unhealthy.
            if (healthCheckResult.Status != HealthStatus.Healthy)
            {
                context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                context.Response.ContentType = "application/json";

                dynamic result = new ExpandoObject();

                result.Ok = false;
                result.Error = new ApiError
                {
                    Type = typeof(InvalidOperationException).ToString(),
                    Message = "Service is unavailable"
                };
                
                // The body is an object with Ok set to false and an Error holding the exception
                // type name and message. NullValueHandling.Ignore drops any null error properties.
                var content = JsonConvert.SerializeObject(result, Formatting.None,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }) as string;

                await context.Response.WriteAsync(content);
                return;
            }

            await m_requestDelegate.Invoke(context);
        }
    }
}
