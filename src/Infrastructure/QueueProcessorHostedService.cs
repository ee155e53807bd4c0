using System;
using System.Threading;
using System.Threading.Tasks;
using zenraLix.Infrastructure.Contracts;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace zenraLix.Infrastructure
{
    public class QueueProcessorHostedService : BackgroundService
    {
        private readonly IQueueProcessor m_queueProcessor;
        private readonly ProcessorConfiguration m_configuration;
        private readonly ILogger<QueueProcessorHostedService> m_logger;

        public QueueProcessorHostedService(IQueueProcessor queueProcessor,
            IOptions<ProcessorConfiguration> configuration,
            ILogger<QueueProcessorHostedService> logger)
        {
            m_queueProcessor = queueProcessor;
            m_configuration = configuration.Value;
            m_logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            m_logger.LogDebug("Service is starting.");

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    var processedAny = await m_queueProcessor.ExcecuteIterationAsync();

                    // Do not call task delay (requires context switch) if the queue is not empty
                    // Process the next queue iteration as soon as possible
                    if (!processedAny)
                        // Delay to avoid polling too quickly when looking for a message.
                        await Task.Delay(m_configuration.PollIntervalMilliseconds, stoppingToken);
                }
                catch (Exception e)
                {
                    m_logger.LogError(e, "Error occured while processing an item");
                }
            }

            m_logger.LogDebug("Service is stopping.");
        }
    }
}
