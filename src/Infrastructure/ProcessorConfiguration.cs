/*
 * Holds the polling interval, in milliseconds, as a settable configuration value.
 */
namespace zenraLix.Infrastructure
{
    public class ProcessorConfiguration
    {
        public int PollIntervalMilliseconds { get; set; }
    }
}
