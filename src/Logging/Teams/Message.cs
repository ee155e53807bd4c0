/*
 * Models a Teams message card. Type and Context default to the card's fixed type and schema
 * values, so callers set only the summary, title, colour and sections.
 */
using System.Collections.Generic;

namespace zenraLix.Logging.Teams
{
    public class Message
    {
        public string Type { get; set; } = "MessageCard";
        public string Context { get; set; } = "http://schema.org/extensions";
        public string Summary { get; set; }
        public string Title { get; set; }
        public string ThemeColor { get; set; }
        public IEnumerable<Section> Sections { get; set; }
    }
}
