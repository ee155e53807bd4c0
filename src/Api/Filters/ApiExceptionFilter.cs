/*
 * Turns any unhandled exception from an action into a JSON reply that holds Ok set to false and an
 * Error produced by the error builder, and logs the exception with its message. The builder is
 * asked to mask stack traces only when the host reports a production environment.
 */
using zenraLix.Http.Api;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System.Dynamic;

namespace zenraLix.Api.Filters
{
    public class ApiExceptionFilter : IExceptionFilter
    {
        private readonly IHostingEnvironment m_hostingEnvironment;
        private readonly ILogger m_logger;
        private readonly IApiErrorBuilder m_apiErrorBuilder;

        public ApiExceptionFilter(IHostingEnvironment hostingEnvironment, ILogger<ApiExceptionFilter> logger, IApiErrorBuilder apiErrorBuilder = null)
        {
            m_hostingEnvironment = hostingEnvironment;
            m_logger = logger;
            // Without an injected builder, a default ApiErrorBuilder is created.
            m_apiErrorBuilder = apiErrorBuilder ?? new ApiErrorBuilder();
        }

        public void OnException(ExceptionContext context)
        {
            dynamic apiSchema = new ExpandoObject();
            apiSchema.Ok = false;

            // A null hosting environment makes the mask flag false.
            apiSchema.Error = m_apiErrorBuilder.Build(context.Exception, m_hostingEnvironment?.IsProduction() ?? false);

            m_logger.LogError(context.Exception, $"An error occurred while processing the request. Reason: {context.Exception.Message}.");

            // Setting Result replaces the action's reply with the serialized expando, which
            // carries Ok and Error properties.
            context.Result = new JsonResult(apiSchema as ExpandoObject);
        }
    }
}
