/*
 * Reads a named embedded resource from an assembly as text. It returns an empty string instead of
 * throwing when no resource has that name, and the stream is disposed along with its reader.
 */
using System.IO;
using System.Reflection;

namespace zenraLix.Extensions
{
    public static class AssemblyExtensions
    {
        public static string GetEmbeddedResourceString(this Assembly assembly, string resourceName)
        {
            var stream = assembly.GetManifestResourceStream(resourceName);

            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
