/*
 * Appends path segments to a UriBuilder with single slashes between them, skipping blank segments.
 * The same builder is changed and returned. Example: Path "/api/" with "v1/" and "/users" becomes
 * "/api/v1/users".
 */
using System;
using System.Linq;
using System.Text;

namespace zenraLix.Extensions
{
    public static class UriBuilderExtensions
    {
        public static UriBuilder AddPathSegments(this UriBuilder builder, params string[] segments)
        {
            if (segments == null || segments.Length == 0)
            {
                return builder;
            }

            const char slash = '/';

            // Trailing slashes and spaces are trimmed from the existing path before appending.
            var pathBuilder = new StringBuilder(builder.Path.TrimEnd(slash, ' '));
            foreach (var pathSegment in segments.Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                pathBuilder.Append(slash);
                // Each segment is trimmed of slashes at both ends, so "/users/" becomes "users".
                pathBuilder.Append(pathSegment.Trim(slash));
            }

            builder.Path = pathBuilder.ToString().TrimEnd(slash);
            return builder;
        }
    }
}
