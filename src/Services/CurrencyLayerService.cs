/*
 * Fetches exchange-rate quotes from the CurrencyLayer API. The constructor builds one endpoint
 * string with the access key as the first query parameter. Each call may append a source currency,
 * then GETs the JSON into ExchangeRates and returns its Quotes, or throws when the response
 * reports failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using zenraLix.Configuration;
using zenraLix.Extensions;
using zenraLix.Helpers;
using zenraLix.Http;
using zenraLix.Integrations.CurrencyLayer;
using zenraLix.Services.Contracts;
using Microsoft.Extensions.Options;

namespace zenraLix.Services
{
    public class CurrencyLayerService : ICurrencyLayerService
    {
        private readonly IApiClient m_apiClient;
        private readonly string m_currencyLayerApiEndpoint;

        public CurrencyLayerService(IOptions<CurrencyLayerApiConfiguration> currencyLayerApiConfiguration, IApiClient apiClient)
        {
            m_apiClient = apiClient;

            // A null options object, Value or Url throws ArgumentNullException; AccessKey is
            // handled the same way below.
            var url = currencyLayerApiConfiguration?.Value?.Url
                ?? throw new ArgumentNullException(nameof(currencyLayerApiConfiguration), 
                    "Currency Layer API endpoint is not defined");
            var accessKey = currencyLayerApiConfiguration?.Value?.AccessKey
                ?? throw new ArgumentNullException(nameof(currencyLayerApiConfiguration),
                    "Currency Layer access key is not defined");

            url.ValidateRequired(nameof(CurrencyLayerApiConfiguration.Url));
            accessKey.ValidateRequired(nameof(CurrencyLayerApiConfiguration.AccessKey));
            
            // The key is joined with '?', so the configured Url must not already contain a query
            // string.
            m_currencyLayerApiEndpoint = url + "?access_key=" + accessKey;
        }

        public async Task<IDictionary<string, decimal>> GetExchangeRates()
        {
            return await CallCurrencyLayerApi(new Uri(m_currencyLayerApiEndpoint));
        }

        public async Task<IDictionary<string, decimal>> GetExchangeRates(string baseCurrency)
        {
            // The source is appended with '&' after the key; for example, base "EUR" gives the
            // endpoint followed by &source=EUR.
            return await CallCurrencyLayerApi(new Uri(m_currencyLayerApiEndpoint + "&source=" + baseCurrency));
        }

        private async Task<IDictionary<string, decimal>> CallCurrencyLayerApi(Uri uri)
        {
            var exchangeRates = await m_apiClient.GetAsync<ExchangeRates>(uri, HttpHelpers.GetAcceptApplicationJsonHeader());

            // A response with success false becomes an InvalidOperationException carrying the
            // API's error info. Otherwise the deserialized quotes dictionary is returned as is.
            if (!exchangeRates.Ok)
            {
                throw new InvalidOperationException("Exchange rate retrieval failed. Reason: " + exchangeRates.Error.Info);
            }
            
            return exchangeRates.Quotes;
        }
    }
}
