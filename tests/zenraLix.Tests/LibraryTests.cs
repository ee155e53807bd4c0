/*
 * Unit tests that call the library's helpers directly in process, with no server or network: phone
 * parsing, the switched-off ticketing service, embedded resources, JSON converters and value
 * providers, collection and task helpers, text and enum extensions, and date, validation, header
 * and environment helpers. Each test builds its own inputs and checks return values or the type
 * and message of thrown exceptions, so the tests share no state and can run in any order. The
 * nested Source, Target and Size types are fixtures for the mapping, deserialisation and enum
 * tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Hosting.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using zenraLix.Api.JsonConverters;
using zenraLix.Api.ValueProviders;
using zenraLix.Common.Extensions;
using zenraLix.Exceptions;
using zenraLix.Extensions;
using zenraLix.Helpers;
using zenraLix.Integrations.Ticketing;
using zenraLix.Services;
using Xunit;

namespace zenraLix.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Source and Target share one Name property, so a bare CreateMap between them copies Name
        /// by convention; Source is also the type read back in the stream deserialisation test.
        /// </summary>
        public class Source
        {
            public string Name { get; set; }
        }

        public class Target
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The values skip 2, and the Convert and TryConvert tests rely on that gap; ExtraLarge has
        /// both Display and Description so the tests can tell which attribute each helper reads,
        /// while Small has neither and shows the fallback to the member name.
        /// </summary>
        private enum Size
        {
            Small = 1,

            [Display(Name = "Extra large")]
            [Description("XL size")]
            ExtraLarge = 3
        }

        [Fact]
        public void PhoneNumbersAreParsedWithUsAsDefaultRegion()
        {
            var parser = new PhoneNumberParserService();

            // The first number has no country prefix, so its country code of 1 comes from the
            // default region; the second carries +44 and keeps it.
            var us = parser.Parse("(201) 555-0123");
            var uk = parser.Parse("+44 20 7946 0958");

            Assert.Equal(("1", "2015550123"), (us.CountryCode, us.NationalNumber));
            Assert.Equal(("44", "2079460958"), (uk.CountryCode, uk.NationalNumber));
            // Unparseable text surfaces as an exception rather than a null result.
            Assert.Throws<PhoneNumbers.NumberParseException>(() => parser.Parse("no number"));
        }

        [Fact]
        public async Task TicketingSwitchedOffCreatesNoTicket()
        {
            var service = new NullTicketingService(NullLogger<NullTicketingService>.Instance);

            // The discarding logger leaves only the return value to check: a null ticket, not an
            // exception.
            Assert.Null(await service.CreateBugTicketAsync(new BugTicketCreationOptions { Title = "Crash" }));
        }

        [Fact]
        public void EmbeddedResourcesAreReadAndCached()
        {
            var assembly = typeof(LibraryTests).Assembly;
            // Keys are resolved under the Resources folder with the .txt extension, so "greeting"
            // maps to the same full resource name that the final asserts read directly from the
            // assembly.
            var resources = new ResourceCollection("Resources", ".txt", assembly);

            var greeting = resources["greeting"];

            Assert.Equal("Hello from an embedded resource.\n", greeting);
            // Assert.Same checks reference identity, so a second lookup must return the cached
            // string instance rather than a fresh read.
            Assert.Same(greeting, resources["greeting"]);
            // The indexer throws for an absent resource, whereas the assembly extension below
            // returns an empty string in the same case.
            Assert.Throws<EmbeddedResourceException>(() => resources["missing"]);
            Assert.Equal(greeting, assembly.GetEmbeddedResourceString("zenraLix.Tests.Resources.greeting.txt"));
            Assert.Equal("", assembly.GetEmbeddedResourceString("zenraLix.Tests.Resources.missing.txt"));
        }

        [Fact]
        public async Task JsonHelpersReadAndWrite()
        {
            // The time part is set so the test shows the converter drops it: only the date is
            // written, and reading it back yields midnight of that day.
            var date = new DateTime(2026, 12, 18, 15, 30, 0);
            Assert.Equal("\"2026-12-18\"", JsonConvert.SerializeObject(date, new ShortDateFormatConverter()));
            Assert.Equal(date.Date, JsonConvert.DeserializeObject<DateTime>("\"2026-12-18\"", new ShortDateFormatConverter()));

            var order = JObject.Parse("{\"Total\":1}");
            // "total" matches the property Total regardless of case, and the returned token is
            // live, so SetValue changes order itself, as the next assert reads back 5.
            var total = order.SelectPropertyIgnoreCase("total");
            total.SetValue(5);
            Assert.Equal(5, (int)order["Total"]);
            // An absent property gives null, not an exception.
            Assert.Null(order.SelectPropertyIgnoreCase("count"));

            var stream = new MemoryStream(Encoding.UTF8.GetBytes("{\"Name\":\"box\"}"));
            Assert.Equal("box", (await stream.JsonDeserializeAsync<Source>()).Name);

            var original = new Dictionary<string, List<int>> { ["a"] = new List<int> { 1, 2 } };
            var copy = original.DeepClone();
            Assert.Equal(original["a"], copy["a"]);
            // DeepClone must copy nested lists too: equal contents, but a different list instance.
            Assert.NotSame(original["a"], copy["a"]);

            // Key matching in the provider ignores case, so "name" and "NAME" both find Name, and
            // an unknown key yields ValueProviderResult.None rather than null.
            var provider = new JsonHttpPostValueProvider(JObject.Parse("{\"Name\":\"box\"}"));
            Assert.True(provider.ContainsPrefix("name"));
            Assert.Equal("box", provider.GetValue("NAME").FirstValue);
            Assert.Equal(ValueProviderResult.None, provider.GetValue("size"));
        }

        [Fact]
        public async Task CollectionsAndTasksAreProcessed()
        {
            var mapper = new MapperConfiguration(c => c.CreateMap<Source, Target>()).CreateMapper();
            Assert.Equal(new[] { "a" }, new[] { new Source { Name = "a" } }.MapIfAny<Source, Target>(mapper).Select(t => t.Name));
            Assert.Empty(new Source[0].MapIfAny<Source, Target>(mapper));
            // DistinctBy keeps the first item for each key and keeps the input order: "ab" and
            // "ac" share the key 'a', so "ac" is dropped and the result is "ab", "b".
            Assert.Equal(new[] { "ab", "b" }, EnumerableExtensions.DistinctBy(new[] { "ab", "ac", "b" }, s => s[0]));
            Assert.Equal(new int?[] { 1, 2 }, new[] { 1, 2 }.ToNullableType());

            // A ConcurrentBag is used because the action runs on several threads at once; sorting
            // before the comparison removes scheduling order from the check.
            var seen = new ConcurrentBag<int>();
            // With 4 as the degree of parallelism, all 20 items must still be seen, each exactly
            // once.
            await Enumerable.Range(1, 20).ProcessInParallelAsync(i => seen.Add(i), 4);
            Assert.Equal(Enumerable.Range(1, 20), seen.OrderBy(i => i));

            var ran = 0;
            // Three factories: one succeeds, one throws synchronously while it is invoked, and one
            // returns a faulted task; WhenAll must gather both failures into one
            // AggregateException.
            var error = await Assert.ThrowsAsync<AggregateException>(() => TaskAggregation.WhenAll(
                () => Task.Run(() => Interlocked.Increment(ref ran)),
                () => throw new InvalidOperationException("one"),
                () => Task.FromException(new TimeoutException("two"))));
            // The counter at 1 shows the succeeding factory still ran beside the two failing ones.
            Assert.Equal(1, ran);
            // Flatten unwraps nested AggregateExceptions, and the messages are sorted so the check
            // does not depend on the order of the failures.
            Assert.Equal(new[] { "one", "two" }, error.Flatten().InnerExceptions.Select(e => e.Message).OrderBy(m => m));
            // A call with no factories at all is rejected instead of completing at once.
            await Assert.ThrowsAsync<ArgumentException>(() => TaskAggregation.WhenAll());
        }

        [Fact]
        public void TextAndEnumHelpers()
        {
            Assert.Equal("orderId", "OrderId".ToCamelCase());
            Assert.Equal("ab", "abc".Truncate(2));
            // A negative length throws rather than returning the whole string or an empty one.
            Assert.Throws<ArgumentException>(() => "abc".Truncate(-1));
            Assert.Equal("", ((string)null).ValueOrEmpty());
            // The text is checked against Size's member names: "Small" is defined, "Tiny" is not.
            Assert.True("Small".IsNotNullOrUndefined<Size>());
            Assert.False("Tiny".IsNotNullOrUndefined<Size>());

            // GetDisplayName prefers the Display attribute's Name and falls back to the member
            // name when there is none, as Small shows.
            Assert.Equal("Extra large", Size.ExtraLarge.GetDisplayName());
            Assert.Equal("Small", Size.Small.GetDisplayName());
            Assert.Equal("XL size", Size.ExtraLarge.GetDescription());
            Assert.Equal(Size.Small, "Small".ParseEnum<Size>());
            // ParseEnum also matches display names, ignoring case: "extra large" differs from
            // "Extra large" only in case.
            Assert.Equal(Size.ExtraLarge, "extra large".ParseEnum<Size>());
            // The integer 3 maps to the member name ExtraLarge; 2 is not defined, so TryConvert
            // returns false and Convert throws.
            Assert.Equal("ExtraLarge", EnumExtensions.Convert<Size>(3));
            Assert.False(EnumExtensions.TryConvert<Size>(2, out _));
            Assert.Throws<InvalidOperationException>(() => EnumExtensions.Convert<Size>(2));
        }

        [Fact]
        public void DatesValuesUrisAndParameters()
        {
            // Kind is Utc so the conversion treats the value as UTC; in summer the eastern zone is
            // on daylight time, UTC minus four hours, so hour 16 becomes hour 12.
            var utc = new DateTime(2026, 7, 4, 16, 5, 0, DateTimeKind.Utc);
            var eastern = utc.ToEasternStandardTime();
            Assert.Equal("2026-07-04", utc.ToShortDate());
            Assert.Equal("16:05", utc.ToMilitaryTime());
            Assert.Equal(12, eastern.Hour);
            // Converting back must give the same instant, so the round trip loses nothing.
            Assert.Equal(utc, eastern.ToUtcDateTime());

            Assert.Equal(42, "42".ToNullable<int?>());
            // Slashes are trimmed and blank segments skipped: "/v1/" joins with no doubled slash
            // and " " adds nothing.
            Assert.Equal("http://host/api/v1/items", new UriBuilder("http://host/api/").AddPathSegments("/v1/", " ", "items").Uri.ToString());

            // By default zero is rejected; the true flag allows zero but rejects negatives with a
            // different message, as the following calls show.
            Assert.Equal("The id parameter must be greater than zero.", Assert.Throws<ValidationException>(() => 0.ValidateId("id")).Message);
            Assert.Equal("The id parameter must be a positive integer.", Assert.Throws<ValidationException>(() => (-1).ValidateId("id", true)).Message);
            0.ValidateId("id", true);
            // The nullable overload rejects null with a "required" message and otherwise applies
            // the same greater-than-zero rule.
            Assert.Equal("The id parameter is required.", Assert.Throws<ValidationException>(() => ((int?)null).ValidateRequired("id")).Message);
            Assert.Equal("The id parameter must be greater than zero.", Assert.Throws<ValidationException>(() => ((int?)-2).ValidateRequired("id")).Message);
            // For strings the message speaks of an argument rather than a parameter.
            Assert.Equal("The name argument cannot be null or empty.", Assert.Throws<ValidationException>(() => "".ValidateRequired("name")).Message);

            var headers = new HttpRequestMessage().Headers;
            // A null dictionary is ignored rather than throwing; the next call copies each pair in
            // as a request header.
            headers.TryCopyFrom(null);
            headers.TryCopyFrom(new Dictionary<string, string> { ["X-Token"] = "abc" });
            Assert.Equal("abc", headers.GetValues("X-Token").Single());

            // Only the environment name Local counts; Development does not.
            Assert.True(new HostingEnvironment { EnvironmentName = "Local" }.IsLocal());
            Assert.False(new HostingEnvironment { EnvironmentName = "Development" }.IsLocal());
        }
    }
}
