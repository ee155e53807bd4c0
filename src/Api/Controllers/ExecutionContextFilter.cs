/*
 * Before each action runs, this takes the controller name from the request's route values and
 * stores it in the shared logging execution context under the key "Controller".
 */
using zenraLix.Logging.Context;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace zenraLix.Api.Controllers
{
    public class ExecutionContextFilter : IActionFilter
    {
        public ExecutionContextFilter(IHostingEnvironment environment)
        {
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            var routeData = context.RouteData;

            // The route value indexer yields null when the route has no controller key, and that
            // null is passed on as is.
            zenraLix.Logging.Context.ExecutionContext.Set("Controller", routeData.Values["controller"]);
        }
    }
}
