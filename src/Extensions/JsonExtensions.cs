/*
 * Json.NET helpers for looking up a property case-insensitively on an object token and for
 * replacing a token's value through its parent property.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace zenraLix.Extensions
{
    public static class JsonExtensions
    {
        public static JToken SelectPropertyIgnoreCase(this JToken token, string name)
        {
            var jObject = token as JObject;

            // A token that is not an object, or an empty name, gives null rather than throwing.
            if (name.IsNullOrEmpty() || jObject == null)
            {
                return null;
            }

            // Returns the first matching property in document order, or null if none matches.
            return jObject.Properties().FirstOrDefault(i => i.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;
        }

        public static void SetValue<T>(this JToken token, T value)
        {
            // Only tokens held directly by a property can be replaced; root tokens and array
            // elements are left unchanged.
            var parent = token?.Parent as JProperty;

            if (parent == null)
            {
                return;
            }

            parent.Value = JToken.FromObject(value);
        }
    }
}
