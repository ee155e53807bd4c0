/*
 * Describes a queue item by its status, creation time and update time, with a variant that carries
 * a typed payload.
 */
namespace zenraLix.Infrastructure.Contracts
{
    using System;

    public interface IQueueItem
    {
        int StatusId { get; set; }
        DateTime CreatedDate { get; set; }
        DateTime UpdatedDate { get; set; }
    }

    public interface IQueueItem<T> : IQueueItem
    {
        T Payload { get; set; }
    }
}
