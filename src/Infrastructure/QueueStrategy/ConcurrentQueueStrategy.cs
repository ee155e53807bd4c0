/*
 * Processes a batch of queue items concurrently, up to a limit. ProcessQueueAsync dequeues items
 * one at a time and starts a processing task for each without waiting. It stops at the limit or
 * when the queue yields no item, then awaits the whole batch. Errors from dequeuing and from
 * processing are logged and swallowed. The limit is fixed at construction from ConcurrencyFactor
 * and the processor count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using zenraLix.Infrastructure.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace zenraLix.Infrastructure.QueueStrategy
{
    public class ConcurrentQueueStrategy : IQueueStrategy
    {
        public const int MaximumConcurrencyLevel = 256;
        public const int DefaultConcurrencyLevel = 1;

        private readonly int m_concurrencyLevel;

        private readonly ILogger<ConcurrentQueueStrategy> m_logger;

        public ConcurrentQueueStrategy(IOptions<ConcurrentQueueConfiguration> configuration,
            ILogger<ConcurrentQueueStrategy> logger)
        {
            m_concurrencyLevel = GetConcurrencyLevel(configuration);
            m_logger = logger;
        }

        public async Task<bool> ProcessQueueAsync(IQueue queue, Func<IQueueItem, Task> processItemAsync)
        {
            var taskCollection = new List<Task>();

            for (int i = 0; i < m_concurrencyLevel; i++)
            {
                var dequeued = await TryProcessItemAsync(taskCollection, queue, processItemAsync);

                if (!dequeued) break;
            }

            await Task.WhenAll(taskCollection);

            // Returns true when at least one item was dequeued, which tells the caller the queue
            // may hold more.
            return taskCollection.Any();
        }

        private async Task<bool> TryProcessItemAsync(ICollection<Task> taskCollection, IQueue queue,
            Func<IQueueItem, Task> processItemAsync)
        {
            try
            {
                var queueItem = await queue.TryDequeueAsync();

                // A null item ends the batch. A dequeue that throws is logged and still reports
                // true, so the loop goes on, and the failed attempt uses one of the batch's slots.
                if (queueItem == null)
                    // There is no more item to dequeue
                    return false;

                // Do not wait for task to complete, since we want to 
                // process as many concurrent tasks as possible
                taskCollection.Add(ExecAndHandleErrorAsync(processItemAsync, queueItem));
            }
            catch (Exception e)
            {
                m_logger.LogError(e,
                    "An error occured while trying to dequeue an item using ConcurrentQueueStrategy");
            }
            // There are more items to dequeue
            return true;
        }

        /// <summary>
        /// Catching here keeps one failing item from making Task.WhenAll throw.
        /// </summary>
        private async Task ExecAndHandleErrorAsync(Func<IQueueItem, Task> processItemAsync, IQueueItem queueItem)
        {
            try
            {
                await processItemAsync(queueItem);
            }
            catch(Exception e)
            {
                m_logger.LogError(e, "An error occured while trying to process a queue item using ConcurrentQueueStrategy");
            }
        }

        private int GetConcurrencyLevel(IOptions<ConcurrentQueueConfiguration> appSettings)
        {
            var concurrencyLevel = appSettings.Value.ConcurrencyFactor;

            if (concurrencyLevel == 0)
                return DefaultConcurrencyLevel;

            // A factor of 2 on 8 processors gives 16 workers. A factor of 40 gives 320, which
            // exceeds 256 and throws, as does any negative factor.
            concurrencyLevel = concurrencyLevel * Environment.ProcessorCount;

            if (concurrencyLevel < 0 || concurrencyLevel > MaximumConcurrencyLevel)
                throw new ArgumentException(
                    $"The {nameof(ConcurrentQueueConfiguration.ConcurrencyFactor)} configuration parameter should be a positive integer value lesser or equals to {MaximumConcurrencyLevel}");

            return concurrencyLevel;
        }
    }
}
