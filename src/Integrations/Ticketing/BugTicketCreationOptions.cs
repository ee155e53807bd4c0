/*
 * Carries the inputs for a bug ticket. JiraService turns Tags into project components and uploads
 * Attachments after the issue is created.
 */
using System.Collections.Generic;

namespace zenraLix.Integrations.Ticketing
{
    public class BugTicketCreationOptions
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public IEnumerable<string> Tags { get; set; }

        public IEnumerable<TicketAttachment> Attachments { get; set; }
    }
}
