/*
 * Stand-in servers for the outside APIs that zenraLix calls and that cannot be reached here:
 * currencylayer, the e-mail service API, a Teams incoming webhook and the Jira REST API v2. Data
 * lives in memory. Start it with: dotnet run --project stubs/Servers --urls http://127.0.0.1:5080
 */
using Microsoft.AspNetCore.Builder;

namespace Stubs.Servers
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();

            app.MapCurrencyLayer();
            app.MapEmailApi();
            app.MapTeamsWebhook();
            app.MapJira();

            app.Run();
        }
    }
}
