/*
 * Returns the rate between two currencies. It reads Redis first; on a miss it fetches every quote
 * for the base currency from CurrencyLayer and caches each quote for one hour.
 */
using System;
using System.Threading.Tasks;
using zenraLix.Extensions;
using zenraLix.Integrations.CurrencyLayer;
using zenraLix.Services.Contracts;
using StackExchange.Redis;

namespace zenraLix.Services
{
    public class ExchangeRateService : IExchangeRateService
    {
        private readonly IRedisService m_redisService;
        private readonly ICurrencyLayerService m_currencyLayerService;

        public ExchangeRateService(ICurrencyLayerService currencyLayerService, IRedisService redisService)
        {
            m_redisService = redisService;
            m_currencyLayerService = currencyLayerService;
        }
        
        public async Task<decimal> GetExchangeRate(string baseCurrency, string targetCurrency)
        {
            baseCurrency.ValidateRequired(nameof(baseCurrency));
            targetCurrency.ValidateRequired(nameof(targetCurrency));

            // The cache key and the lookup key are the same concatenated, upper-cased pair; for
            // example, "usd" and "eur" give USDEUR.
            var quoteString = $"{baseCurrency}{targetCurrency}".ToUpper();
            var expirationTime = new TimeSpan(1, 0, 0);

            var db = m_redisService.GetDatabase();
            RedisValue cachedExchangeRate = db.StringGet(quoteString);

            if (cachedExchangeRate.HasValue)
            {
                // The result of TryParse is not checked, so a cached value that fails to parse
                // returns 0.
                decimal.TryParse((string)cachedExchangeRate, out var retrievedDecimalValue);

                return retrievedDecimalValue;
            }

            var exchangeRates = await m_currencyLayerService.GetExchangeRates(baseCurrency);

            foreach (var rate in exchangeRates)
            {
                // Every quote for the base is cached, not just the one requested, so later
                // requests with the same base hit the cache until the hour expires.
                db.StringSet(rate.Key, rate.Value.ToString(), expirationTime);
            }

            // This check runs after caching, so an unsupported pair still leaves the other quotes
            // cached.
            if (!exchangeRates.ContainsKey(quoteString))
            {
                throw new ArgumentException($"The currency conversion {baseCurrency} to {targetCurrency} is unsupported.");
            }

            return exchangeRates[quoteString];
        }
    }
}
