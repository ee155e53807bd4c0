/*
 * Maps enum values to and from their DisplayAttribute Name, their DescriptionAttribute text and
 * their underlying integers. Every lookup by attribute text goes through one reflection helper
 * that scans the enum's fields and compares case-insensitively. Reading an attribute falls back to
 * ToString when the value has no field or no attribute. ParseEnum tries the exact member name
 * first, then the display name, and returns the zero value instead of throwing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace zenraLix.Extensions
{
    public static class EnumExtensions
    {
        public static bool TryGetEnumByDisplayName<TEnum>(string name, out TEnum value) where TEnum : struct
        {
            // Reads DisplayAttribute.Name through the shared reflection helper.
            return TryGetEnumByAttributeValue(typeof(DisplayAttribute), "Name", name, out value);
        }

        public static string GetDisplayName(this Enum value)
        {
            // An undefined value such as (DayOfWeek)9 or a combined flags value formats as "9" or
            // "A, B", so no field is found and ToString is returned.
            FieldInfo field = value.GetType().GetField(value.ToString());

            if (field == null)
            {
                return value.ToString();
            }

            DisplayAttribute[] displayAttributes = field.GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
            if (!displayAttributes.Any())
            {
                return value.ToString();
            }

            // If the attribute is present but its Name is unset, null is returned rather than the
            // member name.
            return displayAttributes[0].Name;
        }

        public static bool TryGetEnumByDescription<TEnum>(string name, out TEnum value) where TEnum : struct
        {
            return TryGetEnumByAttributeValue(typeof(DescriptionAttribute), "Description", name, out value);
        }

        public static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());

            if (field == null)
            {
                return value.ToString();
            }

            DescriptionAttribute[] descriptionAttributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (!descriptionAttributes.Any())
            {
                return value.ToString();
            }

            // Returns the first DescriptionAttribute, which may be an empty string.
            return descriptionAttributes[0].Description;
        }

        /// <summary>
        /// Throws InvalidOperationException when TryConvert reports the integer is not a defined
        /// member.
        /// </summary>
        public static string Convert<TEnum>(int value) where TEnum : struct
        {
            string result;
            if (TryConvert<TEnum>(value, out result))
                return result;
            else
                throw new InvalidOperationException("The specified value is not defined within the enum range.");
        }

        public static bool TryConvert<TEnum>(int value, out string result) where TEnum : struct
        {
            result = null;
            var success = false;
            // Enum.IsDefined with an int throws ArgumentException for an enum whose underlying
            // type is not int. Example: TryConvert<DayOfWeek>(1) gives "Monday".
            if (Enum.IsDefined(typeof(TEnum), value))
            {
                result = ((TEnum)(object)value).ToString();
                success = true;
            }

            return success;
        }

        public static TEnum ParseEnum<TEnum>(this string value) where TEnum : struct
        {
            // Null, empty or whitespace input gives default(TEnum), the member with value 0.
            if (string.IsNullOrWhiteSpace(value))
            {
                return new TEnum();
            }

            // The IsDefined check is case-sensitive and accepts only names, so "monday" and "1"
            // both skip this branch even though TryParse alone would accept them.
            if (Enum.IsDefined(typeof(TEnum), value) && Enum.TryParse(value, out TEnum result))
            {
                return result;
            }

            // Falls back to a case-insensitive match on DisplayAttribute Name, so "monday"
            // resolves here if a member has that display name.
            if (TryGetEnumByDisplayName(value, out TEnum enumResult))
            {
                return enumResult;
            }

            return new TEnum();
        }

        private static bool TryGetEnumByAttributeValue<TEnum>(
            Type attributeType,
            string attributePropertyName,
            string valueMatch,
            out TEnum value) where TEnum : struct
        {
            Type enumType = typeof(TEnum);
            // The struct constraint admits any value type, so non-enum types are rejected at run
            // time.
            if (!enumType.IsEnum)
            {
                throw new InvalidOperationException();
            }

            foreach (FieldInfo field in enumType.GetFields())
            {
                // Fields without the requested attribute are skipped.
                var attribute = Attribute.GetCustomAttribute(field, attributeType);
                if (attribute != null)
                {
                    // The text is read by property name through reflection. Empty or null values
                    // never match, and IsNullOrEmpty here is the enumerable extension applied to a
                    // string.
                    string attributeValue = (string)attribute.GetType().GetProperty(attributePropertyName).GetValue(attribute);
                    if (!attributeValue.IsNullOrEmpty() && attributeValue.Equals(valueMatch, StringComparison.OrdinalIgnoreCase))
                    {
                        // A static enum field's value is the boxed member, which unboxes directly
                        // to TEnum.
                        value = (TEnum)field.GetValue(null);
                        return true;
                    }
                }
            }

            // The out value is the zero value whenever no field matches.
            value = new TEnum();
            return false;
        }
    }
}
