/*
 * Looks up the exchange rate between a base currency and a target currency.
 */
using System.Threading.Tasks;

namespace zenraLix.Services.Contracts
{
    public interface IExchangeRateService
    {
        Task<decimal> GetExchangeRate(string baseCurrency, string targetCurrency);
    }
}
