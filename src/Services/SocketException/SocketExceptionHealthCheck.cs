/*
 * Reports the service unhealthy once the shared socket-exception flag is set, and healthy
 * otherwise. The flag is read through ISocketExceptionStateCheck.
 */
using Microsoft.Extensions.Diagnostics.HealthChecks;
using System.Threading;
using System.Threading.Tasks;

namespace zenraLix.Services.SocketException
{
    public class SocketExceptionHealthCheck : IHealthCheck
    {
        private readonly ISocketExceptionStateCheck m_socketExceptionStateCheck;

        public SocketExceptionHealthCheck(ISocketExceptionStateCheck socketExceptionStateCheck)
        {
            m_socketExceptionStateCheck = socketExceptionStateCheck;
        }

        public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The flag is only read here, so once it is true every later check stays unhealthy
            // unless something sets it back to false.
            if (m_socketExceptionStateCheck.HasSocketExceptionOccured())
            {
                return Task.FromResult(HealthCheckResult.Unhealthy("SocketException has occured"));
            }

            return Task.FromResult(HealthCheckResult.Healthy());
        }
    }
}
