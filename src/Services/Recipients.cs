/*
 * Holds the To and Cc address arrays, serialized under their PascalCase property names.
 */
using Newtonsoft.Json;

namespace zenraLix.Services
{
    public class Recipients
    {
        [JsonProperty("ToAddresses")]
        public string[] ToAddresses { get; set; }
        [JsonProperty("CcAddresses")]
        public string[] CcAddresses { get; set; }
    }
}
