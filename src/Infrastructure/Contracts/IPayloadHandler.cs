/*
 * Processes a single queue item asynchronously for handlers of queued payloads.
 */
using System.Threading.Tasks;

namespace zenraLix.Infrastructure.Contracts
{
    public interface IPayloadHandler
    {
        Task ProcessAsync(IQueueItem queueItem);
    }
}
