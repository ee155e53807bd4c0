/*
 * Maps the JSON body of a CurrencyLayer rates response, including its error object, onto typed
 * properties through Newtonsoft attribute names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace zenraLix.Integrations.CurrencyLayer
{
    public class ExchangeRates
    {
        /// <summary>
        /// Mapped from "success". CurrencyLayerService throws when this is false and uses
        /// Error.Info in the message.
        /// </summary>
        [JsonProperty("success")]
        public bool Ok { get; set; }
        
        [JsonProperty("terms")]
        public string Terms { get; set; }
        
        [JsonProperty("privacy")]
        public string Privacy { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        /// <summary>
        /// Keyed by currency pair; ExchangeRateService looks up keys formed from the base code
        /// followed by the target code.
        /// </summary>
        [JsonProperty("quotes")]
        public IDictionary<string, decimal> Quotes { get; set; }

        [JsonProperty("error")]
        public CurrencyLayerError Error { get; set; }
    }

    public class CurrencyLayerError
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }
    }
}
