/*
 * Integration tests that start the example host in memory through WebApplicationFactory and call
 * it over HTTP, reading JSON replies with Newtonsoft. The constructor reads the configured Basic
 * credentials from the host's options, so PostAsync can send a valid Authorization header by
 * default; every POST goes to /items. All tests share one host through the class fixture, so items
 * enqueued by one test stay in the queue that the others see. The socket exception state is reset
 * in a finally block so later requests are served again.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ExampleApi;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using zenraLix.Api;
using zenraLix.Configuration;
using zenraLix.Http.Api;
using zenraLix.Infrastructure;
using zenraLix.Infrastructure.Contracts;
using zenraLix.Infrastructure.QueueStrategy;
using zenraLix.Services.SocketException;
using Xunit;

namespace zenraLix.Tests
{
    /// <summary>
    /// Added as an application part in ActionExceptionBecomesJsonError: "timeout" throws
    /// TimeoutException, and any other reason throws InvalidOperationException with Order = A-1 in
    /// its Data, which the error reply must carry.
    /// </summary>
    public class FailingController : ControllerBase
    {
        [HttpGet("failing/{reason}")]
        public string Get(string reason)
        {
            throw reason == "timeout" ? new TimeoutException("late") : new InvalidOperationException(reason) { Data = { ["Order"] = "A-1" } };
        }
    }

    public class ExampleApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> m_factory;
        private readonly BasicAuthenticationConfiguration m_credentials;
        private readonly string m_authorization;

        public ExampleApiTests(WebApplicationFactory<Program> factory)
        {
            m_factory = factory;
            m_credentials = factory.Services.GetRequiredService<IOptions<BasicAuthenticationConfiguration>>().Value;
            // Basic value of the configured pair, used as the default Authorization of every
            // PostAsync call.
            m_authorization = Basic(m_credentials.Username + ":" + m_credentials.Password);
        }

        private static string Basic(string pair)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(pair));
        }

        /// <summary>
        /// An authorization of null sends the configured credentials, an empty string sends no
        /// Authorization header, and any other value is sent as given; an activityId of null sends
        /// no X-ACTIVITY-ID header. Each call uses a new client.
        /// </summary>
        private async Task<HttpResponseMessage> PostAsync(string body, string contentType = "application/json", string authorization = null, string activityId = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/items") { Content = new StringContent(body) };
            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            if (authorization != "")
            {
                request.Headers.Add("Authorization", authorization ?? m_authorization);
            }
            if (activityId != null)
            {
                request.Headers.Add("X-ACTIVITY-ID", activityId);
            }
            return await m_factory.CreateClient().SendAsync(request);
        }

        private static async Task<JObject> ReadAsync(HttpResponseMessage response)
        {
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ActionExceptionBecomesJsonError()
        {
            var errorBuilder = new ApiErrorBuilder();
            // Custom mapping for TimeoutException; configuring the same type a second time must
            // throw InvalidOperationException.
            errorBuilder.Configure<TimeoutException>(e => new ApiError { Type = "Timeout", Message = "Try again: " + e.Message });
            Assert.Throws<InvalidOperationException>(() => errorBuilder.Configure<TimeoutException>(e => new ApiError()));

            // Each environment gets its own host with the same errorBuilder; type, message and
            // Data must match in both, and only debugInfo differs.
            foreach (var environment in new[] { "Development", "Production" })
            {
                using var host = m_factory.WithWebHostBuilder(builder => builder.UseEnvironment(environment).ConfigureTestServices(services =>
                {
                    services.AddControllers().AddApplicationPart(typeof(FailingController).Assembly);
                    services.AddSingleton<IApiErrorBuilder>(errorBuilder);
                }));
                var client = host.CreateClient();

                var reply = await ReadAsync(await client.GetAsync("/failing/broken"));
                var mapped = await ReadAsync(await client.GetAsync("/failing/timeout"));

                Assert.False((bool)reply["Ok"]);
                Assert.Equal("InvalidOperationException", (string)reply["Error"]["type"]);
                Assert.Equal("broken", (string)reply["Error"]["message"]);
                Assert.Equal("A-1", (string)reply["Error"]["data"]["Order"]);
                // Holds when debugInfo is JSON null exactly in Production and present in
                // Development.
                Assert.Equal(environment == "Production", reply["Error"]["debugInfo"].Type == JTokenType.Null);
                // The mapped reply uses the custom message, "Try again: " joined with the
                // exception's "late".
                Assert.Equal("Try again: late", (string)mapped["Error"]["message"]);
            }
        }

        [Fact]
        public async Task MissingRequiredFieldGivesValidationError()
        {
            // The body has a quantity but no name, so the [Required] check on Name fails.
            var reply = await ReadAsync(await PostAsync("{\"quantity\":1}"));

            Assert.False((bool)reply["Ok"]);
            Assert.Equal("One or more validation errors were discovered in the request: The Name field is required.", (string)reply["Error"]["message"]);
        }

        [Fact]
        public async Task BasicGuardLetsOnlyTheConfiguredUserIn()
        {
            Assert.Equal(HttpStatusCode.OK, (await PostAsync("{\"name\":\"box\",\"quantity\":1}")).StatusCode);
            // Rejected cases: the right user with a wrong password, no header at all, the right
            // credentials under the Bearer scheme (Substring(6) drops "Basic "), a value that is
            // not Base64, and a user:pa:ss pair. Each must give 403.
            foreach (var authorization in new[] { Basic(m_credentials.Username + ":wrong"), "", "Bearer " + m_authorization.Substring(6), "Basic %%%", Basic("user:pa:ss") })
            {
                Assert.Equal(HttpStatusCode.Forbidden, (await PostAsync("{\"name\":\"box\",\"quantity\":1}", authorization: authorization)).StatusCode);
            }
        }

        [Fact]
        public async Task RequestValuesAreKeptInTheExecutionContext()
        {
            var activityId = Guid.NewGuid().ToString();

            // The extra password property is not part of ItemRequest, but the kept content still
            // shows it, masked as ***.
            var response = await PostAsync("{\"name\":\"box\",\"quantity\":1,\"password\":\"secret\"}", activityId: activityId);
            var reply = await ReadAsync(response);
            var xml = await ReadAsync(await PostAsync("<ItemRequest><Name>bag</Name><Password>secret</Password></ItemRequest>", "application/xml"));
            // The same XML with a charset parameter in the content type must still be read and
            // masked.
            var xmlWithCharset = await ReadAsync(await PostAsync("<ItemRequest><Name>bag</Name><Password>secret</Password></ItemRequest>", "application/xml; charset=utf-8"));

            // The activity id sent by the client comes back in the reply header and in the
            // execution context.
            Assert.Equal(activityId, response.Headers.GetValues("X-ACTIVITY-ID").Single());
            Assert.Equal(activityId, (string)reply["activityId"]);
            Assert.Equal("Items", (string)reply["controller"]);
            // Content is the raw JSON body as sent, with only the password value replaced.
            Assert.Equal("{\"name\":\"box\",\"quantity\":1,\"password\":\"***\"}", (string)reply["content"]);
            Assert.Equal("box", (string)reply["item"]["payload"]["name"]);
            Assert.Contains("<Password>***</Password>", (string)xml["content"]);
            Assert.Contains("<Password>***</Password>", (string)xmlWithCharset["content"]);
            Assert.Equal("bag", (string)xml["item"]["payload"]["name"]);
            // With no header, or one that is not a GUID, the host makes a new GUID, so the reply
            // header parses as one and differs from the id sent earlier.
            foreach (var sent in new[] { null, "not-a-guid" })
            {
                var made = (await PostAsync("{\"name\":\"box\",\"quantity\":1}", activityId: sent)).Headers.GetValues("X-ACTIVITY-ID").Single();
                Assert.True(Guid.TryParse(made, out _));
                Assert.NotEqual(activityId, made);
            }
        }

        [Fact]
        public async Task SocketExceptionMakesTheServiceUnavailable()
        {
            var client = m_factory.CreateClient();
            // The first call shows the service healthy before any socket exception.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/items")).StatusCode);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // A second listener on the port already taken throws SocketException; the test
                // catches it, yet the host must still react to it.
                Assert.Throws<SocketException>(() => new TcpListener(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port).Start());

                var response = await client.GetAsync("/items");

                // The next request must be refused with 503 and an error reply whose Ok is false.
                Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
                Assert.False((bool)(await ReadAsync(response))["Ok"]);
            }
            finally
            {
                listener.Stop();
                // Resets the socket exception state so later requests on this shared host are
                // served again.
                SocketExceptionState.Current.HasSocketExceptionOccured = false;
            }
        }

        /// <summary>
        /// Queue item of another type, used to check that the typed queue and handler throw
        /// InvalidCastException for it.
        /// </summary>
        private class OtherItem : IQueueItem
        {
            public int StatusId { get; set; }
            public DateTime CreatedDate { get; set; }
            public DateTime UpdatedDate { get; set; }
        }

        /// <summary>
        /// Strategy that throws on every run, to check how QueueProcessor reports a failed
        /// iteration.
        /// </summary>
        private class UnreachableStoreStrategy : IQueueStrategy
        {
            public Task<bool> ProcessQueueAsync(IQueue queue, Func<IQueueItem, Task> processItemAsync)
            {
                throw new TimeoutException("store unreachable");
            }
        }

        [Fact]
        public async Task QueuedItemsAreProcessedInTheBackground()
        {
            // Quantity 2 should be packed, while quantity 0 must fail in ItemPayloadHandler.
            var packed = (int)(await ReadAsync(await PostAsync("{\"name\":\"box\",\"quantity\":2}")))["item"]["id"];
            var failed = (int)(await ReadAsync(await PostAsync("{\"name\":\"bag\",\"quantity\":0}")))["item"]["id"];

            JArray items = null;
            // Polls up to 100 times, 100 ms apart (about 10 seconds), until both items are Done or
            // Failed; if time runs out, the last list is checked and the asserts fail.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                items = JArray.Parse(await m_factory.CreateClient().GetStringAsync("/items"));
                if (items.Where(i => (int)i["id"] == packed || (int)i["id"] == failed).All(i => (int)i["statusId"] >= (int)ItemStatus.Done))
                {
                    break;
                }
                await Task.Delay(100);
            }

            var done = items.Single(i => (int)i["id"] == packed);
            var error = items.Single(i => (int)i["id"] == failed);
            Assert.Equal((int)ItemStatus.Done, (int)done["statusId"]);
            Assert.Equal("Packed 2 of box.", (string)done["result"]);
            Assert.Equal((int)ItemStatus.Failed, (int)error["statusId"]);
            Assert.Equal("Cannot pack 0 of bag.", (string)error["error"]);
            // A ConcurrencyFactor of 257 must be refused by the strategy's constructor with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new ConcurrentQueueStrategy(Options.Create(new ConcurrentQueueConfiguration { ConcurrencyFactor = 257 }), null));
            // The typed queue's UpdateAsync and the typed handler's ProcessAsync must throw
            // InvalidCastException for an item that is not a QueuedItem.
            await Assert.ThrowsAsync<InvalidCastException>(() => new ItemQueue().UpdateAsync(new OtherItem()));
            await Assert.ThrowsAsync<InvalidCastException>(() => new ItemPayloadHandler().ProcessAsync(new OtherItem()));
            // A failing strategy reports nothing processed, so the hosted service waits before the next iteration.
            Assert.False(await new QueueProcessor(null, new ItemQueue(), new UnreachableStoreStrategy(), NullLogger<QueueProcessor>.Instance).ExcecuteIterationAsync());
        }
    }
}
