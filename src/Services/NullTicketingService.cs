/*
 * Implements ticket creation as a no-op: it logs a debug message and creates nothing.
 */
using System.Threading.Tasks;
using zenraLix.Integrations.Ticketing;
using zenraLix.Services.Contracts;
using Microsoft.Extensions.Logging;

namespace zenraLix.Services
{
    public class NullTicketingService : ITicketingService
    {
        private readonly ILogger<NullTicketingService> m_logger;

        public NullTicketingService(ILogger<NullTicketingService> logger)
        {
            m_logger = logger;
        }
        
        public async Task<Ticket> CreateBugTicketAsync(BugTicketCreationOptions ticket)
        {
            m_logger.LogDebug("NullTicketingService: Ticket would have been created.");
            
            // Callers get null in place of a Ticket, so they have no ticket id to use.
            return null;
        }
        
    }
}
