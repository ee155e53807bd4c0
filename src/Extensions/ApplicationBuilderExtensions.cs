/*
 * Registers middleware that records, for every request, an activity id, the application and
 * environment names, the host and the request body in ExecutionContext, and then passes the
 * request on. The body is read as UTF-8 and run through Redact, or through RedactXml for
 * application/xml. Both re-serialize it with settings the caller supplies, and without settings
 * the body is stored as read. The stream is then rewound so later middleware reads the body from
 * the start.
 */
using zenraLix.Logging.Context;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace zenraLix.Extensions
{
    public static class ApplicationBuilderExtensions
    {
        private const int kBufferSize = 8192;

        public static void UseExecutionContext(this IApplicationBuilder app, IHostingEnvironment environment, Func<JsonSerializerSettings> settingsAction = null)
        {
            var environmentContext = new EnvironmentContext
            {
                ApplicationName = environment.ApplicationName,
                EnvironmentName = environment.EnvironmentName,
            };
            app.UseExecutionContext(environmentContext, settingsAction);
        }

        public static void UseExecutionContext(this IApplicationBuilder app, EnvironmentContext environment, Func<JsonSerializerSettings> settingsAction = null)
        {
            app.Use(async (httpContext, next) =>
            {
                // Buffering makes the body stream seekable, so it can be read here and again
                // downstream. Without it, the Seek below would fail.
                httpContext.Request.EnableBuffering();

                httpContext.SetActivityId(out var activityId);

                ExecutionContext.Set(new Dictionary<string, object>
                {
                    ["ActivityId"] = activityId.ToString(),
                    ["Tag"] = environment.ApplicationName,
                    ["Environment"] = environment.EnvironmentName,
                    ["Host"] = httpContext.Request.Host
                });

                var leaveStreamOpen = true;
                var stream = httpContext.Request.Body;

                using (var reader = new StreamReader(stream, Encoding.UTF8, true, kBufferSize, leaveStreamOpen))
                {
                    var content = await reader.ReadToEndAsync();
                    
                    // Only a media type of exactly application/xml, in any letter case, takes the
                    // XML path. A missing Content-Type or any other type, text/xml included, goes
                    // to the JSON path.
                    if(httpContext.Request.GetTypedHeaders().ContentType?.MediaType.Equals("application/xml", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        content = RedactXml(content, settingsAction);
                    }
                    else
                    {
                        content = Redact(content, settingsAction);
                    }
                    
                    ExecutionContext.Set("Content", content);
                }

                // ReadToEndAsync leaves the position at the end. The reader was created with
                // leaveStreamOpen, so the body is still open here and can be rewound.
                stream.Seek(0, SeekOrigin.Begin);
                await next();
            });
        }

        public static string Redact(string content, Func<JsonSerializerSettings> settingsAction)
        {
            if (settingsAction == null)
                return content;

            // Round-tripping through ExpandoObject lets the supplied settings reshape the output.
            // Content that fails to parse is returned unchanged.
            try
            {
                var jsonObject = JsonConvert.DeserializeObject<ExpandoObject>(content);
                var settings = settingsAction();

                content = JsonConvert.SerializeObject(jsonObject, settings);
                return content;
            }
            catch
            {
                return content;
            }
        }

        public static string RedactXml(string content, Func<JsonSerializerSettings> settingsAction)
        {
            if (settingsAction == null)
                return content;

            // XML is converted to JSON, redacted with the same settings and converted back, so
            // rules written for JSON also apply to XML bodies. If any step throws, the catch
            // returns content as it stands at that moment.
            try
            {
                var xml = XElement.Parse(content);

                content = JsonConvert.SerializeXNode(xml);

                content = Redact(content, settingsAction);

                return JsonConvert.DeserializeXNode(content).ToString();
            }
            catch
            {
                return content;
            }
        }
    }

    public class EnvironmentContext
    {
        public object ApplicationName { get; internal set; }
        public object EnvironmentName { get; internal set; }
    }
}
