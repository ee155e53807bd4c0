/*
 * Turns exceptions into ApiError values, with mappings per exception type registered through
 * Configure and a flag that masks stack traces.
 */
using zenraLix.Extensions;
using zenraLix.Http.Api;
using System;

namespace zenraLix.Api
{
    /// <summary>
    /// Defines a contract for an API error builder.
    /// </summary>
    public interface IApiErrorBuilder
    {
        ApiError Build(Exception originalException, bool maskStackTrace);

        void Configure<T>(Func<T, ApiError> builderPredicate) where T : Exception;
    }
}
