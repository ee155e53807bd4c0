/*
 * A settings holder with the connection string used to reach Redis.
 */
namespace zenraLix.Configuration
{
    public class RedisConfiguration
    {
        public string ConnectionString { get; set; }
    }
}
