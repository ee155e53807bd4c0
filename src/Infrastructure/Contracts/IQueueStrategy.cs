/*
 * Drives a queue through a per-item async callback supplied by the caller and returns a boolean
 * outcome.
 */
using System;
using System.Threading.Tasks;

namespace zenraLix.Infrastructure.Contracts
{
    public interface IQueueStrategy
    {
        Task<bool> ProcessQueueAsync(IQueue queue, Func<IQueueItem, Task> processItemAsync);
    }
}
