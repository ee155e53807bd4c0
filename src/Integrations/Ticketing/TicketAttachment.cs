/*
 * Pairs a file name with its raw bytes for upload to a ticket.
 */
namespace zenraLix.Integrations.Ticketing
{
    public class TicketAttachment
    {
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }

}
