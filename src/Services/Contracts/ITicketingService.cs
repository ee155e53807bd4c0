/*
 * Creates a bug ticket from the given options and returns the resulting Ticket.
 */
using zenraLix.Integrations.Ticketing;
using System.Threading.Tasks;

namespace zenraLix.Services.Contracts
{
    public interface ITicketingService
    {
        Task<Ticket> CreateBugTicketAsync(BugTicketCreationOptions ticket);
    }
}
