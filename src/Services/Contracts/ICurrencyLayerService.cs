/*
 * Fetches exchange rates as a string-to-decimal map, with or without a given base currency.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace zenraLix.Services.Contracts
{
    public interface ICurrencyLayerService
    {
        Task<IDictionary<string, decimal>> GetExchangeRates();

        Task<IDictionary<string, decimal>> GetExchangeRates(string baseCurrency);
    }
}
