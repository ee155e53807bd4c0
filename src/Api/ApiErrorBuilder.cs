/*
 * Turns exceptions into ApiError objects, either through a builder registered with Configure for
 * the exception's exact runtime type or through a default mapping. The default mapping copies the
 * message, the type name, the split stack text and the simple data entries. Lookup is by exact
 * type, so a builder for a base exception is not used for its subclasses. Stack text is cleared
 * whenever masking is requested, whichever path built the error.
 */
using System;
using System.Collections.Generic;
using zenraLix.Http.Api;

namespace zenraLix.Api
{
    public class ApiErrorBuilder : IApiErrorBuilder
    {
        private readonly Dictionary<Type, Func<Exception, ApiError>> builderMap;

        public ApiErrorBuilder()
        {
            builderMap = new Dictionary<Type, Func<Exception, ApiError>>();
        }

        public ApiError Build(Exception originalException, bool maskStackTrace)
        {
            var error = new ApiError();
            // The key is the concrete runtime type, so an exception derived from a configured type
            // falls through to the default mapping.
            if (builderMap.ContainsKey(originalException.GetType()))
            {
                error = builderMap[originalException.GetType()](originalException);
            }
            else
            {
                // Splitting on both the carriage return and line feed characters with
                // RemoveEmptyEntries keeps "\r\n" from producing blank lines.
                string[] stackLines = originalException.ToString().Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                error.Message = originalException.Message;
                error.Type = originalException.GetType().Name;
                error.DebugInfo = maskStackTrace ? null : stackLines;
                error.Data = new Dictionary<string, object>();

                foreach (object key in originalException.Data.Keys)
                {
                    object dataValue = originalException.Data[key];
                    // Only string keys with IConvertible values are copied, so complex objects
                    // stored in Exception.Data are dropped.
                    if (key is string &&
                        dataValue is IConvertible)
                    {
                        error.Data.Add((string)key, dataValue);
                    }
                }
            }

            // Runs after both branches, so output from a custom builder is masked as well.
            if (maskStackTrace)
            {
                error.DebugInfo = null;
            }

            return error;
        }

        public void Configure<T>(Func<T, ApiError> builderPredicate) where T : Exception
        {
            if (builderMap.ContainsKey(typeof(T)))
            {
                throw new InvalidOperationException("Trying to insert same Exception Type Twice");
            }

            // The exact-type lookup in Build ensures the "as T" cast receives an instance of T.
            builderMap.Add(typeof(T), (exception) => builderPredicate(exception as T));
        }
    }
}
