/*
 * The example's queued items: the request model, the queue item, an in-memory queue and the
 * payload handler that the background queue processor runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using zenraLix.Infrastructure;
using zenraLix.Infrastructure.Contracts;

namespace ExampleApi
{
    /// <summary>
    /// Kept as an int in QueuedItem.StatusId, so the member order sets the numbers; Done and Failed
    /// come after Queued and Processing, and the background test treats any status of at least Done
    /// as finished.
    /// </summary>
    public enum ItemStatus
    {
        /// <summary>
        /// Queued is 0, the default of an int, so a new item whose StatusId is never set reads as
        /// Queued.
        /// </summary>
        Queued,
        Processing,
        Done,
        Failed
    }

    public class ItemRequest
    {
        /// <summary>
        /// Model validation checks this before the action runs, so a post without a name gets a
        /// validation error reply and never reaches Enqueue.
        /// </summary>
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// No range check here: 0 or a negative quantity is accepted on enqueue and only fails
        /// later in ItemPayloadHandler.
        /// </summary>
        public int Quantity { get; set; }
    }

    public class QueuedItem : IQueueItem<ItemRequest>
    {
        public int Id { get; set; }
        public int StatusId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public ItemRequest Payload { get; set; }
        public string Result { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// In-memory queue with two views of the same objects: m_pending holds items waiting for a
    /// worker, and m_items keeps every item ever enqueued, so finished items stay listed; nothing
    /// is removed from m_items.
    /// </summary>
    public class ItemQueue : zenraLix.Infrastructure.Queue<QueuedItem>
    {
        private readonly ConcurrentQueue<QueuedItem> m_pending = new ConcurrentQueue<QueuedItem>();
        private readonly ConcurrentDictionary<int, QueuedItem> m_items = new ConcurrentDictionary<int, QueuedItem>();
        /// <summary>
        /// Last id handed out; Interlocked.Increment gives concurrent posts distinct ids 1, 2, 3
        /// and so on.
        /// </summary>
        private int m_lastId;

        /// <summary>
        /// Sorted by id because dictionary enumeration has no set order; the items are the live
        /// objects that processing updates in place.
        /// </summary>
        public IEnumerable<QueuedItem> Items => m_items.Values.OrderBy(i => i.Id);

        public QueuedItem Enqueue(ItemRequest request)
        {
            var item = new QueuedItem { Id = Interlocked.Increment(ref m_lastId), Payload = request, CreatedDate = DateTime.UtcNow };
            item.UpdatedDate = item.CreatedDate;
            // Added to the lookup before the pending queue, so a worker cannot pick up an item
            // that the listing does not yet show.
            m_items[item.Id] = item;
            m_pending.Enqueue(item);

            return item;
        }

        /// <summary>
        /// When nothing is pending, TryDequeue leaves item null and that null is returned.
        /// </summary>
        protected override Task<QueuedItem> TryQueueItemDequeueAsync()
        {
            if (m_pending.TryDequeue(out var item))
            {
                item.StatusId = (int)ItemStatus.Processing;
            }

            return Task.FromResult(item);
        }

        /// <summary>
        /// Called with the handler's exception, or null on success: the item becomes Done or
        /// Failed, and Error takes the message, e.g. "Cannot pack 0 of bag.".
        /// </summary>
        protected override Task UpdateQueueItemAsync(QueuedItem queueItem, Exception exception = null)
        {
            queueItem.StatusId = (int)(exception == null ? ItemStatus.Done : ItemStatus.Failed);
            queueItem.Error = exception?.Message;
            queueItem.UpdatedDate = DateTime.UtcNow;

            return Task.CompletedTask;
        }
    }

    public class ItemPayloadHandler : PayloadHandler<QueuedItem>
    {
        protected override Task ProcessQueueItemAsync(QueuedItem queueItem)
        {
            // A quantity of 0 or less throws, which the background test expects to end as Failed
            // with this message; quantity 2 of box gives "Packed 2 of box.".
            if (queueItem.Payload.Quantity < 1)
            {
                throw new InvalidOperationException($"Cannot pack {queueItem.Payload.Quantity} of {queueItem.Payload.Name}.");
            }

            queueItem.Result = $"Packed {queueItem.Payload.Quantity} of {queueItem.Payload.Name}.";
            return Task.CompletedTask;
        }
    }
}
