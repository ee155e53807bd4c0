/*
 * Runs one pass of queue processing. The injected strategy drives dequeuing and calls
 * ProcessItemAsync for each item it picks; that method resolves a payload handler from a new DI
 * scope and then reports the outcome back to the queue. Handler errors are logged and passed to
 * IQueue.UpdateAsync, and errors that escape the strategy are logged and make the iteration return
 * false.
 */
using zenraLix.Infrastructure.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace zenraLix.Infrastructure
{
    public class QueueProcessor : IQueueProcessor
    {
        private readonly IServiceScopeFactory m_scopeFactory;
        private readonly IQueue m_queue;
        private readonly IQueueStrategy m_queueStrategy;
        private readonly ILogger<QueueProcessor> m_logger;

        public QueueProcessor(IServiceScopeFactory scopeFactory, IQueue queue
            , IQueueStrategy queueStrategy, ILogger<QueueProcessor> logger)
        {
            m_scopeFactory = scopeFactory;
            m_queueStrategy = queueStrategy;
            m_queue = queue;
            m_logger = logger;
        }

        public async Task<bool> ExcecuteIterationAsync()
        {
            try
            {
                return await m_queueStrategy.ProcessQueueAsync(m_queue, ProcessItemAsync);
            }
            catch (Exception e)
            {
                // Any exception ends here and yields false, including one thrown by UpdateAsync
                // inside ProcessItemAsync.
                m_logger.LogError(e, "Error occured in Queue Strategy processing");
                return false;
            }
        }

        private async Task ProcessItemAsync(IQueueItem queueItem)
        {
            Exception executionException = null;
            try
            {
                await ProcessPayloadAsync(queueItem);
            }
            catch (Exception e)
            {
                executionException = e;
                m_logger.LogError(e, "Error occured in Payload Handler processing");
            }
            finally
            {
                // Because this is in finally, the item is updated both on success (exception null)
                // and on failure (the caught exception); an exception from UpdateAsync itself
                // propagates to the strategy.
                await m_queue.UpdateAsync(queueItem, executionException);
            }
        }

        private async Task ProcessPayloadAsync(IQueueItem queueItem)
        {
            // A new scope for each item gives each handler its own scoped services, which are
            // disposed once the handler's task completes.
            using (var scope = m_scopeFactory.CreateScope())
            {
                await scope.ServiceProvider.GetRequiredService<IPayloadHandler>().ProcessAsync(queueItem);
            }
        }
    }
}
