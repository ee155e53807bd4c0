/*
 * A settings holder that pairs a service URL with its access key.
 */
namespace zenraLix.Configuration
{
    public class CurrencyLayerApiConfiguration
    {
        public string Url { get; set; }
        public string AccessKey { get; set; }
    }
}
