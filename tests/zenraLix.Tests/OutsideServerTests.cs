/*
 * Integration tests that run the library's clients against the servers started by the
 * OutsideServers fixture: a currency-rate endpoint, an e-mail API, a Teams webhook and a Jira
 * endpoint under one base Url, plus a Redis instance. The fixture is created once for the class
 * and shared by every test, so the tests pick recorded items by subject, board or path rather than
 * by position. CurrencyLayer builds a fresh rate client for each use, and ReceivedAsync reads back
 * what the stub server recorded at a path. The web resource test instead runs its own small server
 * inside the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Atlassian.Jira;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using zenraLix.Api;
using zenraLix.Configuration;
using zenraLix.Extensions;
using zenraLix.Http;
using zenraLix.Integrations.Ticketing;
using zenraLix.Logging.Teams;
using zenraLix.Services;
using Xunit;

namespace zenraLix.Tests
{
    public class OutsideServerTests : IClassFixture<OutsideServers>
    {
        private readonly OutsideServers m_servers;

        public OutsideServerTests(OutsideServers servers)
        {
            m_servers = servers;
        }

        /// <summary>
        /// A null accessKey means the key from the stub server's configuration; any other value
        /// replaces it, and the tests pass "wrong" to get the refused-key response.
        /// </summary>
        private CurrencyLayerService CurrencyLayer(string accessKey = null)
        {
            return new CurrencyLayerService(Options.Create(new CurrencyLayerApiConfiguration
            {
                Url = m_servers.Url + "/currencylayer/live",
                AccessKey = accessKey ?? m_servers.Configuration["CurrencyLayer:AccessKey"]
            }), new ApiClient());
        }

        /// <summary>
        /// A new HttpClient sends a GET to the given path, and the response must be a JSON array,
        /// or JArray.Parse throws.
        /// </summary>
        private async Task<JArray> ReceivedAsync(string path)
        {
            return JArray.Parse(await new HttpClient().GetStringAsync(m_servers.Url + path));
        }

        [Fact]
        public async Task ExchangeRatesComeFromCurrencyLayer()
        {
            // Without an argument the base currency is USD, and keys are the base code followed by
            // the target code, so USDUSD is exactly 1.
            var usd = await CurrencyLayer().GetExchangeRates();
            var eur = await CurrencyLayer().GetExchangeRates("EUR");

            Assert.Equal(1m, usd["USDUSD"]);
            Assert.Contains("USDGBP", usd.Keys);
            Assert.All(eur.Keys, key => Assert.StartsWith("EUR", key));
            // Rates for the EUR base must equal the USD cross rate rounded to six places: GBP per
            // EUR is USDGBP divided by USDEUR.
            Assert.Equal(Math.Round(usd["USDGBP"] / usd["USDEUR"], 6), eur["EURGBP"]);
            // A refused key surfaces as InvalidOperationException carrying the API's error text.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => CurrencyLayer("wrong").GetExchangeRates());
            Assert.Contains("valid API Access Key", error.Message);
        }

        [Fact]
        public async Task ExchangeRateIsCachedInRedis()
        {
            var redis = new RedisService(Options.Create(new RedisConfiguration { ConnectionString = m_servers.RedisConnectionString }));
            var rates = new ExchangeRateService(CurrencyLayer(), redis);

            // Lower-case codes are accepted; the rate is then stored in Redis under the upper-case
            // key GBPCAD as the rate's string form.
            var rate = await rates.GetExchangeRate("gbp", "cad");

            Assert.Equal((await CurrencyLayer().GetExchangeRates("GBP"))["GBPCAD"], rate);
            Assert.Equal(rate.ToString(), (string)redis.GetDatabase().StringGet("GBPCAD"));
            // A currencylayer that refuses every call: the answer can only come from Redis.
            Assert.Equal(rate, await new ExchangeRateService(CurrencyLayer("wrong"), redis).GetExchangeRate("GBP", "CAD"));
            // An unknown currency code gives ArgumentException, while an empty code gives a
            // ValidationException instead.
            await Assert.ThrowsAsync<ArgumentException>(() => rates.GetExchangeRate("GBP", "XYZ"));
            await Assert.ThrowsAsync<ValidationException>(() => rates.GetExchangeRate("", "CAD"));
        }

        [Fact]
        public async Task EmailIsSentToTheEmailApi()
        {
            // EmailServiceApi holds only the base Url; the messages are read back from
            // /api/v1/email under it.
            var service = new EmailService(Options.Create(new EmailServiceConfiguration { EmailServiceApi = m_servers.Url }), new ApiClient());
            var text = new Email();
            // The first address becomes the recipient and the second the sender, as the asserts
            // below check.
            text.ConfigureTextEmail("ann@example.com", "shop@example.com", "help@example.com", "Receipt", "Thanks");
            var html = new Email();
            html.ConfigureHtmlEmail("bob@example.com", "shop@example.com", "help@example.com", "News", "<b>Hi</b>");

            await service.SendEmailAsync(text);
            await service.SendEmailAsync(html);

            var received = await ReceivedAsync("/api/v1/email");
            // Messages are picked by subject rather than position, so their order of arrival does
            // not matter.
            var first = received.Single(e => (string)e["subject"] == "Receipt");
            Assert.Equal("shop@example.com", (string)first["sender"]);
            Assert.Equal("ann@example.com", (string)first["recipients"]["ToAddresses"][0]);
            Assert.Equal("Thanks", (string)first["bodyText"]);
            Assert.Equal("<b>Hi</b>", (string)received.Single(e => (string)e["subject"] == "News")["bodyHtml"]);
            // An empty recipient is rejected while configuring, before anything is sent.
            Assert.Throws<ArgumentException>(() => new Email().ConfigureTextEmail("", "shop@example.com", "help@example.com", "S", "B"));
            // The API refuses an e-mail without sender or recipient.
            await Assert.ThrowsAsync<InvalidOperationException>(() => service.SendEmailAsync(new Email()));
        }

        [Fact]
        public async Task ErrorLogIsPostedToTeams()
        {
            var logger = new TeamsLogger(new Uri(m_servers.Url + "/teams/webhook"), new ApiClient());

            logger.LogWarning("Slow import");
            // The message template is filled in with its argument, so the card's Exception fact
            // holds "Import of orders.csv failed" rather than the exception's own message.
            logger.LogError(new InvalidOperationException("disk full"), "Import of {File} failed", "orders.csv");
            // An alert that cannot be posted does not break the code that logs.
            new TeamsLogger(new Uri(m_servers.Url + "/teams/missing"), new ApiClient()).LogError("Import failed");

            // Single requires exactly one card at the webhook, so the warning must not have been
            // posted, only the error.
            var card = (JObject)Assert.Single(await ReceivedAsync("/teams/webhook"));
            var facts = card["Sections"][0]["Facts"];
            Assert.Equal("Import of orders.csv failed", (string)facts.Single(f => (string)f["Name"] == "Exception")["Value"]);
        }

        [Fact]
        public async Task JiraBugTicketIsCreatedWithTagsAndAttachment()
        {
            var configuration = new JiraServiceConfiguration
            {
                Url = m_servers.Url + "/jira",
                Username = m_servers.Configuration["Jira:Username"],
                Password = m_servers.Configuration["Jira:Password"],
                Board = "BOARD"
            };
            // The backend component is created first, straight through the Jira client, so the tag
            // "Backend" must reuse it regardless of case, while "payments" is new and is created
            // by the service.
            await Jira.CreateRestClient(configuration.Url, configuration.Username, configuration.Password).Components
                .CreateComponentAsync(new ProjectComponentCreationInfo("backend") { ProjectKey = "BOARD" });
            var service = new JiraService(Options.Create(configuration));

            var ticket = await service.CreateBugTicketAsync(new BugTicketCreationOptions
            {
                Title = "Checkout fails",
                Description = "500 on pay",
                Tags = new[] { "Backend", "payments" },
                Attachments = new[] { new TicketAttachment { Name = "log.txt", Data = Encoding.UTF8.GetBytes("trace") } }
            });

            // Ticket ids start with the board key and a dash.
            Assert.StartsWith("BOARD-", ticket.Id);
            Assert.Equal("log.txt", Assert.Single(await service.GetAttachmentsAsync(ticket.Id)).FileName);
            var components = (await service.GetComponentsAsync("BOARD")).ToList();
            Assert.Equal(new[] { "backend", "payments" }, components.Select(c => c.Name).OrderBy(n => n));
            // Components and the ticket are deleted so the shared Jira stub is left empty, which
            // the assert after the loop checks.
            foreach (var component in components)
            {
                await service.DeleteComponentAsync(component.Id);
            }
            await service.DeleteTicketAsync(ticket.Id);
            Assert.Empty(await service.GetComponentsAsync("BOARD"));
            // After deletion, asking for the ticket's attachments throws
            // InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => service.GetAttachmentsAsync(ticket.Id));
            // An empty Board is rejected in the constructor, before any call to Jira.
            configuration.Board = "";
            Assert.Throws<ArgumentException>(() => new JiraService(Options.Create(configuration)));
        }

        [Fact]
        public async Task WebResourceIsFetched()
        {
            var builder = WebApplication.CreateBuilder();
            // Port 0 lets the system choose a free port; app.Urls reports the real address once
            // the app has started.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var app = builder.Build();
            // Every path gets the same reply: the body echoes the X-Token header, and
            // ContentLength is set for every method while the body is written only for GET.
            app.Run(async context =>
            {
                var body = Encoding.UTF8.GetBytes("hello " + context.Request.Headers["X-Token"]);
                context.Response.ContentType = "text/plain";
                context.Response.ContentLength = body.Length;
                if (HttpMethods.IsGet(context.Request.Method))
                {
                    await context.Response.Body.WriteAsync(body);
                }
            });
            await app.StartAsync();
            var uri = new Uri(app.Urls.First() + "/file.txt");
            var client = new WebResourceClient();

            // Without headers X-Token is empty, so the body is "hello " with its trailing space.
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("hello ")), await client.GetBase64StringAsync(uri));
            var stream = await client.GetResourceStreamAsync(uri, new Dictionary<string, string> { ["X-Token"] = "abc" });
            Assert.Equal("hello abc", await new StreamReader(stream).ReadToEndAsync());
            // 6 is the byte length of "hello " sent without a token header.
            Assert.Equal(6, await client.GetByteCountAsync(uri));
            // Content-Type is read from the content headers as a list of values.
            Assert.Equal("text/plain", (await client.GetResponseContentHeaders(uri))["Content-Type"].Single());
        }
    }
}
