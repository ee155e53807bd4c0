using System;
using zenraLix.Exceptions;

namespace zenraLix.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string str)
            => string.IsNullOrWhiteSpace(str);

        public static bool IsNotNullOrWhiteSpace(this string str)
            => !str.IsNullOrWhiteSpace();
        
        public static bool IsNullOrEmpty(this string str)
            => string.IsNullOrEmpty(str);

        public static bool IsNotNullOrEmpty(this string str)
            => !str.IsNullOrEmpty();

        public static bool IsNotNullOrUndefined<TEnum>(this string str)
            where TEnum : struct
            => str != null && Enum.IsDefined(typeof(TEnum), str);

        /// <summary>
        /// Returns the value or empty if null
        /// </summary>
        /// <param name="value">String value</param>
        public static string ValueOrEmpty(this string value)
        {
            if(!value.IsNullOrEmpty())
            {
                return value;
            }

            return string.Empty;
        }

        public static string ToCamelCase(this string value)
        {
            if (value.IsNullOrWhiteSpace())
                return value;

            if (value.Length == 1)
                return value.ToLowerInvariant();

            return $"{char.ToLowerInvariant(value[0])}{value.Substring(1)}";
        }

        /// <summary>
        /// Returns a string value with a maximum length defined by <paramref name="maxLength"/> parameter.
        /// </summary>
        /// <param name="value">String value that will be truncated.</param>
        /// <param name="maxLength">String length after truncation. Value must be greater than or equal to 0.</param>
        public static string Truncate(this string value, int maxLength)
        {
            if (maxLength < 0)
            {
                throw new ArgumentException("maxLength must be greater than or equal to 0");
            }

            if (value.IsNullOrEmpty())
                return value;

            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }

            return value;
        }
    }
}
