/*
 * Holds named values for the current request's async flow, so that logging can read them. The
 * store is created when the values of a request are first set, and later sets, such as those of
 * filters run inside the action, add to that same store.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace zenraLix.Logging.Context
{
    public static class ExecutionContext
    {
        private static readonly AsyncLocal<ConcurrentDictionary<string, object>> m_values = new AsyncLocal<ConcurrentDictionary<string, object>>();

        /// <summary>
        /// Starts a new store for this flow holding the given values.
        /// </summary>
        public static void Set(Dictionary<string, object> values)
        {
            m_values.Value = new ConcurrentDictionary<string, object>(values);
        }

        public static void Set(string key, object value)
        {
            if (m_values.Value == null)
            {
                m_values.Value = new ConcurrentDictionary<string, object>();
            }

            m_values.Value[key] = value;
        }

        public static object Get(string key)
        {
            object value = null;
            m_values.Value?.TryGetValue(key, out value);

            return value;
        }
    }
}
