/*
 * Returns the identifier of a created ticket to the caller.
 */
namespace zenraLix.Integrations.Ticketing
{
    public class Ticket
    {
        public string Id { get; set; }
    }
}
