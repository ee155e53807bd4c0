/*
 * Makes Newtonsoft.Json write and read dates as year-month-day strings only.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace zenraLix.Api.JsonConverters
{
    public class ShortDateFormatConverter : IsoDateTimeConverter
    {
        public ShortDateFormatConverter() => DateTimeFormat = "yyyy-MM-dd";
    }
}
