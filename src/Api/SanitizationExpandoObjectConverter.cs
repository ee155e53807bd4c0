/*
 * A Json.NET converter for expando-style dictionaries that, when writing, replaces each top-level
 * property value with the result of the delegate registered under that property name in
 * PropertyMappings. Properties with no mapping pass through unchanged. Reading uses the inherited
 * converter behaviour.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace zenraLix.Api
{
    public class SanitizationExpandoObjectConverter : ExpandoObjectConverter
    {
        public delegate object SanitizationDelegator(object value);
        public Dictionary<string, SanitizationDelegator> PropertyMappings { get; }
        
        public SanitizationExpandoObjectConverter() 
        {
            // Mapping keys are case-insensitive, so a delegate registered as "password" also
            // applies to a "Password" property.
            PropertyMappings = new Dictionary<string, SanitizationDelegator>(System.StringComparer.OrdinalIgnoreCase);
        }

        public override bool CanWrite => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Builds a new dictionary, leaving the source object unchanged.
            var dictionary = ((IDictionary<string, object>)value).ToDictionary(p => p.Key, p => GetConvertValue(p.Key, p.Value));
            serializer.Serialize(writer, dictionary);
        }

        private object GetConvertValue(string key, object originalValue)
        {
            if (PropertyMappings.TryGetValue(key, out SanitizationDelegator customMapping))
            {
                return customMapping(originalValue);
            }

            return originalValue;
        }
    }
}
