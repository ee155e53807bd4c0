/*
 * Stands in for the currencylayer "live" API at /currencylayer/live. Quotes for any source in the
 * table are computed as cross rates from the table's rates against USD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Stubs.Servers
{
    public static class CurrencyLayer
    {
        /// <summary>
        /// Fixed rates, so every call returns the same quotes, unlike the live service.
        /// </summary>
        private static readonly Dictionary<string, decimal> m_usdRates = new Dictionary<string, decimal>
        {
            ["USD"] = 1m,
            ["EUR"] = 0.92m,
            ["GBP"] = 0.79m,
            ["CAD"] = 1.36m,
            ["JPY"] = 151.5m
        };

        public static void MapCurrencyLayer(this WebApplication app)
        {
            // The real API's currencies filter is not read; all table currencies are quoted.
            app.MapGet("/currencylayer/live", (string access_key, string source, IConfiguration configuration) =>
            {
                if (string.IsNullOrEmpty(access_key) || access_key != configuration["CurrencyLayer:AccessKey"])
                {
                    return Error(101, "You have not supplied a valid API Access Key.");
                }

                source = (source ?? "USD").ToUpperInvariant();
                if (!m_usdRates.TryGetValue(source, out var sourceRate))
                {
                    return Error(201, $"You have supplied an invalid Source Currency: {source}.");
                }

                return Results.Json(new
                {
                    success = true,
                    timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    source,
                    quotes = m_usdRates.ToDictionary(r => source + r.Key, r => Math.Round(r.Value / sourceRate, 6))
                });
            });
        }

        private static IResult Error(int code, string info)
        {
            return Results.Json(new { success = false, error = new { code, info } });
        }
    }
}
