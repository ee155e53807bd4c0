/*
 * Converts a value to T through T's TypeDescriptor converter, such as from a string to int?.
 */
using System.ComponentModel;

namespace zenraLix.Extensions
{
    public static class ValueTypeExtensions
    {
        public static T ToNullable<T>(this object value)
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));
            return (T)converter.ConvertFrom(value);
        }
    }
}
