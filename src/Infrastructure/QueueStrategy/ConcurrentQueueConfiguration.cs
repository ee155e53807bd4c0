namespace zenraLix.Infrastructure.QueueStrategy
{
    public class ConcurrentQueueConfiguration
    {
        /// <summary>
        /// ConcurrencyFactor is the number of workers per CPU core
        /// 0 means no concurrency (1 worker)
        /// </summary>
        public int ConcurrencyFactor { get; set; } = 0;
    }
}
