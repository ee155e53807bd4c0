/*
 * An MVC value provider backed by a parsed JSON body. It matches top-level property names
 * case-insensitively and hands each match to model binding as a single string.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using System;

namespace zenraLix.Api.ValueProviders
{
    public class JsonHttpPostValueProvider : IValueProvider
    {
        public JObject Content { get; set; }

        public JsonHttpPostValueProvider(JObject content)
        {
            Content = content;
        }

        public bool ContainsPrefix(string prefix)
        {
            // Only whole top-level property names match; dotted or indexed prefixes are not
            // resolved.
            return Content.TryGetValue(prefix, StringComparison.InvariantCultureIgnoreCase, out JToken _);
        }

        public ValueProviderResult GetValue(string key)
        {
            if (!Content.TryGetValue(key, StringComparison.InvariantCultureIgnoreCase, out JToken value))
            {
                return ValueProviderResult.None;
            }

            // An object or array token becomes its JSON text, and a scalar becomes its plain text.
            return new ValueProviderResult(new StringValues(value.ToString()));
        }
    }
}
