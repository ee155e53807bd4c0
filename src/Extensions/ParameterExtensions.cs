/*
 * Argument guards that throw ValidationException for invalid ids, missing nullable ids and empty
 * strings. The int overloads widen to long and reuse the long checks, so both types behave the
 * same.
 */
using System.ComponentModel.DataAnnotations;

namespace zenraLix.Extensions
{
    public static class ParameterExtensions
    {
        public static void ValidateId(this long parameter, string parameterName, bool allowZero = false)
        {
            // Example: 0 with allowZero false fails here with "greater than zero". With allowZero
            // true, 0 passes both checks.
            if (parameter <= 0 && !allowZero)
            {
                throw new ValidationException($"The {parameterName} parameter must be greater than zero.");
            }

            // This can fail only when allowZero is true; for example, -3 passes the first check
            // and is rejected here.
            if (parameter < 0)
            {
                throw new ValidationException($"The {parameterName} parameter must be a positive integer.");
            }
        }

        public static void ValidateId(this int parameter, string parameterName, bool allowZero = false)
        {
            ((long)parameter).ValidateId(parameterName, allowZero);
        }

        public static void ValidateRequired(this long? parameter, string parameterName)
        {
            if (parameter == null)
            {
                throw new ValidationException($"The {parameterName} parameter is required.");
            }

            // A present value must be positive; unlike ValidateId, there is no option to allow
            // zero.
            if (parameter <= 0)
            {
                throw new ValidationException($"The {parameterName} parameter must be greater than zero.");
            }
        }

        public static void ValidateRequired(this int? parameter, string parameterName)
        {
            ((long?)parameter).ValidateRequired(parameterName);
        }

        public static void ValidateRequired(this string parameter, string parameterName)
        {
            // Whitespace such as " " passes, because only null or zero length is rejected.
            if (parameter.IsNullOrEmpty())
            {
                throw new ValidationException($"The {parameterName} argument cannot be null or empty.");
            }
        }
    }
}
