/*
 * Builds Teams message cards from arbitrary objects. ConvertToFacts turns an object's public
 * properties into name/value facts by reflection, and FrameMessage wraps those facts in a card
 * with a single section.
 */
using System.Collections.Generic;
using System.Reflection;

namespace zenraLix.Logging.Teams
{
    public static class MessageExtensions
    {
        public static IEnumerable<Fact> ConvertToFacts(this object data)
        {
            List<Fact> facts = new List<Fact>();
            PropertyInfo[] properties = data.GetType().GetProperties();

            foreach (var property in properties)
            {
                string propertyName = property.Name;
                object propertyValue = property.GetValue(data);

                // Properties whose value is null are skipped; for example, a TeamsAlertContext
                // with EventContext null yields one fact, Exception.
                if (propertyValue != null)
                {
                    facts.Add(new Fact
                    {
                        Name = propertyName,
                        Value = propertyValue.ToString()
                    }); 
                }
            }

            return facts;
        }

        public static Message FrameMessage<T>(this Message requestMessage, T messageData, string summary, string activityTitle
            , string themeColor, string messageText)
        {
            // The receiver message is never read and a new Message is returned, so Type and
            // Context come from the initializers and Title stays unset.
            return new Message
            {
                Summary = summary,
                ThemeColor = themeColor,
                Sections = new List<Section>()
                {
                    new Section
                    {
                        ActivityTitle = activityTitle,
                        Text = messageText,
                        Facts = ConvertToFacts(messageData)
                    }
                }
            };
        }
    }
}
