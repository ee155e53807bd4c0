/*
 * Adapts the untyped IPayloadHandler call to a typed handler: ProcessAsync checks the item's
 * runtime type, casts it and passes it to the subclass's ProcessQueueItemAsync.
 */
using zenraLix.Infrastructure.Contracts;
using System;
using System.Threading.Tasks;

namespace zenraLix.Infrastructure
{
    public abstract class PayloadHandler<QueueItemType> : IPayloadHandler where QueueItemType : IQueueItem
    {
        public Task ProcessAsync(IQueueItem queueItem)
        {
            // The match is exact, so an instance of a subclass of QueueItemType is also rejected;
            // a null item throws NullReferenceException here.
            if (queueItem.GetType() != typeof(QueueItemType))
            {
                throw new InvalidCastException("The wrong IQueueItem type was given to the PayloadHandler implementation.");            
            }

            return ProcessQueueItemAsync((QueueItemType) queueItem);
        }

        protected abstract Task ProcessQueueItemAsync(QueueItemType queueItem);
    }
}
