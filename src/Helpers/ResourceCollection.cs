/*
 * Loads text resources embedded in an assembly by short name and caches them for the lifetime of
 * the instance. The indexer checks the cache, and on a miss it takes a lock and checks again
 * before reading. Each resource is therefore read from the assembly at most once, even under
 * concurrent access. ReadEmbeddedResource builds the full manifest name from the assembly name,
 * the sub path and the default extension.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using zenraLix.Exceptions;

namespace zenraLix.Helpers
{
    public class ResourceCollection
    {
        private readonly string m_subPath;
        private readonly string m_defaultExtension;
        private readonly Assembly m_assembly;
        private readonly ConcurrentDictionary<string, string> m_resourceCache = new ConcurrentDictionary<string, string>();
        private readonly object m_syncRoot = new Object();


        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceCollection"/> class.
        /// </summary>
        /// <param name="subPath">The sub path.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <param name="assembly">The assembly.</param>
        public ResourceCollection(string subPath, string defaultExtension, Assembly assembly)
        {
            m_subPath = subPath;
            m_defaultExtension = defaultExtension;
            m_assembly = assembly;
        }

        public virtual string this[string resource]
        {
            get
            {
                string content;

                if (!m_resourceCache.TryGetValue(resource, out content))
                {
                    lock (m_syncRoot)
                    {
                        if (!m_resourceCache.TryGetValue(resource, out content))
                        {
                            content = ReadEmbeddedResource(resource);
                            // A resource that fails to load throws before this point and is not
                            // cached, so a later lookup tries to read it again.
                            m_resourceCache.TryAdd(resource, content);
                        }
                    }
                }

                return content;
            }
        }

        /// <summary>
        /// Gets the resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>content string</returns>
        /// <exception cref="EmbeddedResourceException"></exception>
        private string ReadEmbeddedResource(string resource)
        {
            //append default extension
            var resourceName = resource.EndsWith(m_defaultExtension) ? resource : resource + m_defaultExtension;

            //append base folder
            var resourcePath = m_assembly.GetName().Name + "." + m_subPath + "." + resourceName;

            //read embedded file content
            var stream = m_assembly.GetManifestResourceStream(resourcePath);

            // For assembly App, sub path Templates, extension .html and resource welcome, the path
            // is App.Templates.welcome.html. A name that already ends in .html is not extended
            // again.
            if (stream == null)
                throw new EmbeddedResourceException("The embedded resource '" + resourcePath +
                                                    "' could not be loaded or is empty.");

            using (var streamReader = new StreamReader(stream))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
