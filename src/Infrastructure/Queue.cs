/*
 * Adapts the untyped IQueue interface to a queue of one item type. Dequeuing forwards to the
 * subclass and returns its item as IQueueItem, while updates check the runtime type before
 * casting.
 */
using zenraLix.Infrastructure.Contracts;
using System;
using System.Threading.Tasks;

namespace zenraLix.Infrastructure
{
    public abstract class Queue<QueueItemType> : IQueue where QueueItemType : IQueueItem
    {
        public async Task<IQueueItem> TryDequeueAsync()
        {
            return await TryQueueItemDequeueAsync();
        }

        public async Task UpdateAsync(IQueueItem queueItem, Exception exception = null)
        {
            // The same exact-type check as PayloadHandler; the optional exception is passed on
            // unchanged so the subclass can record a failed item.
            if (queueItem.GetType() != typeof(QueueItemType))
            {
                throw new InvalidCastException("The wrong IQueueItem type was given to the Queue implementation.");            
            }

            await UpdateQueueItemAsync((QueueItemType) queueItem, exception);
        }

        protected abstract Task<QueueItemType> TryQueueItemDequeueAsync();
        protected abstract Task UpdateQueueItemAsync(QueueItemType queueItem, Exception exception = null);
    }
}
