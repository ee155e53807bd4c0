/*
 * Deserializes JSON from a stream on the thread pool. Disposing the reader also closes the
 * caller's stream, so the stream cannot be reused afterwards.
 */
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace zenraLix.Extensions
{
    public static class StreamExtensions
    {
        public static Task<T> JsonDeserializeAsync<T>(this Stream stream)
        {
            return Task.Run(() =>
            {
                T result = default(T);
                using (var jsonReader = new JsonTextReader(new StreamReader(stream)))
                {
                    result = new JsonSerializer().Deserialize<T>(jsonReader);
                }

                return result;
            });
        }
    }
}
