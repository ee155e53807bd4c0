/*
 * Adds IsLocal to both the web-hosting and generic-hosting environment interfaces. It returns true
 * when the environment name is "Local", compared case-insensitively by IsEnvironment.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace zenraLix.Extensions
{
    public static class HostingEnvironmentExtensions
    {
        private const string Local = nameof(Local);

        public static bool IsLocal(this Microsoft.AspNetCore.Hosting.IHostingEnvironment hostingEnvironment)
        {
            return hostingEnvironment.IsEnvironment(Local);
        }

        public static bool IsLocal(this Microsoft.Extensions.Hosting.IHostingEnvironment hostingEnvironment)
        {
            return hostingEnvironment.IsEnvironment(Local);
        }
    }
}
