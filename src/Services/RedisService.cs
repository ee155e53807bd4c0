/*
 * Owns one Redis connection multiplexer, opened at construction, and hands out database handles
 * from it.
 */
using System;
using zenraLix.Configuration;
using zenraLix.Extensions;
using zenraLix.Services.Contracts;
using Microsoft.Extensions.Options;
using StackExchange.Redis;

namespace zenraLix.Services
{
    public class RedisService : IRedisService
    {
        private readonly IConnectionMultiplexer m_redisConnection;
        
        public RedisService(IOptions<RedisConfiguration> redisConfiguration)
        {
            // A null options object, Value or connection string throws ArgumentNullException
            // before any connection is attempted.
            var connectionString = redisConfiguration?.Value?.ConnectionString
                                   ?? throw new ArgumentNullException(nameof(redisConfiguration), "Redis connection string is not defined");
            
            // Connect runs synchronously in the constructor, so a connection failure surfaces when
            // the service is constructed.
            m_redisConnection = ConnectionMultiplexer.Connect(connectionString);
        }

        public IDatabase GetDatabase()
        { 
            return m_redisConnection.GetDatabase();
        }

        public IDatabase GetDatabase(int db, object asyncState)
        {
            return m_redisConnection.GetDatabase(db, asyncState);
        }
    }
}
