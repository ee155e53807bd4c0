/*
 * Dequeues an item when one exists and updates an item, optionally with an exception.
 */
using System;
using System.Threading.Tasks;

namespace zenraLix.Infrastructure.Contracts
{
    public interface IQueue
    {
        Task<IQueueItem> TryDequeueAsync();
        Task UpdateAsync(IQueueItem queueItem, Exception exception = null);
    }
}
