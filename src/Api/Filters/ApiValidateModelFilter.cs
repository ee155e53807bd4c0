/*
 * Stops an action before it runs whenever model binding left validation errors, throwing one
 * exception whose message joins every error text.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace zenraLix.Api.Filters
{
    public class ApiValidateModelFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (!context.ModelState.IsValid)
            {
                var errors = context.ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage);
                // For example, errors "Name is required" and "Age is invalid" become "Name is
                // required. Age is invalid".
                var formattedErrors = string.Join(". ", errors);
                throw new ValidationException($"One or more validation errors were discovered in the request: {formattedErrors}");
            }
        }
    }
}
