/*
 * Provides Redis database handles, either with no arguments or by index and async state.
 */
using StackExchange.Redis;

namespace zenraLix.Services.Contracts
{
    public interface IRedisService
    {
        IDatabase GetDatabase();

        IDatabase GetDatabase(int db, object asyncState);
    }
}
