/*
 * Runs one processing iteration and reports its outcome as a boolean.
 */
using System.Threading.Tasks;

namespace zenraLix.Infrastructure.Contracts
{
    public interface IQueueProcessor
    {
        Task<bool> ExcecuteIterationAsync();
    }
}
