/*
 * IsEnumerable treats strings as scalars. DeepClone round-trips through JSON, so only members
 * Json.NET serializes survive, and the copy is built as the declared type T.
 */
using Newtonsoft.Json;

namespace zenraLix.Extensions
{
    public static class ObjectExtensions
    {
        public static bool IsEnumerable(this object @object)
        {
            if (@object == null)
            {
                return false;
            }

            // A string implements IEnumerable but is deliberately reported as not enumerable.
            if (@object is string)
            {
                return false;
            }

            return @object is System.Collections.IEnumerable;
        }

        public static T DeepClone<T>(this T source)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }
    }
}
