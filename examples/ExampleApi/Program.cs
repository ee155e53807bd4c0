/*
 * Example host: joins the library's filters, Basic guard, health check, execution context and
 * queue processing the way a calling service does. Start it with:
 * dotnet run --project examples/ExampleApi --urls http://127.0.0.1:5000
 */
using System;
using ExampleApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using zenraLix.Api;
using zenraLix.Api.Controllers;
using zenraLix.Api.Filters;
using zenraLix.Configuration;
using zenraLix.Extensions;
using zenraLix.Infrastructure;
using zenraLix.Infrastructure.Contracts;
using zenraLix.Infrastructure.Middleware;
using zenraLix.Infrastructure.QueueStrategy;
using zenraLix.Providers;
using zenraLix.Services.SocketException;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;

// These filters run for every action; the tests show action exceptions becoming JSON error replies
// and invalid models becoming validation errors.
services.AddControllers(options =>
{
    options.Filters.Add<ApiExceptionFilter>();
    options.Filters.Add<ExecutionContextFilter>();
    options.Filters.Add<ApiValidateModelFilter>();
}).AddXmlSerializerFormatters();

services.Configure<BasicAuthenticationConfiguration>(builder.Configuration.GetSection("BasicAuthentication"));
services.AddSingleton<IAuthenticationProvider, BasicAuthenticationProvider>();
// Scoped, because the controller uses it through [ServiceFilter], which resolves it from the
// container.
services.AddScoped<BasicAuthenticationFilterAttribute>();

services.AddSingleton<ISocketExceptionStateCheck, SocketExceptionStateCheck>();
services.AddHealthChecks().AddCheck<SocketExceptionHealthCheck>(nameof(SocketExceptionHealthCheck));
// FirstChanceException fires for every exception thrown in the process, even one that is caught,
// so a SocketException raised anywhere is seen here; the tests show the service then answering
// 503.
AppDomain.CurrentDomain.FirstChanceException += SocketExceptionHandler.HandleException;

services.Configure<ProcessorConfiguration>(builder.Configuration.GetSection("Processor"));
services.Configure<ConcurrentQueueConfiguration>(builder.Configuration.GetSection("ConcurrentQueue"));
services.AddSingleton<ItemQueue>();
// IQueue resolves to the same ItemQueue singleton, so the controller and the queue processor share
// one queue and one set of items.
services.AddSingleton<IQueue>(provider => provider.GetRequiredService<ItemQueue>());
services.AddSingleton<IQueueStrategy, ConcurrentQueueStrategy>();
services.AddSingleton<IQueueProcessor, QueueProcessor>();
services.AddScoped<IPayloadHandler, ItemPayloadHandler>();
services.AddHostedService<QueueProcessorHostedService>();

var app = builder.Build();

var sanitization = new SanitizationExpandoObjectConverter();
// Any property named password is replaced by *** in the request content kept in the execution
// context; the tests show this for JSON and XML bodies.
sanitization.PropertyMappings["password"] = value => "***";

// Registered first, so after a socket exception requests get the 503 reply before the execution
// context or controllers run.
app.UseMiddleware<HealthCheckMiddleware>();
app.UseExecutionContext(app.Services.GetRequiredService<IHostingEnvironment>(),
    () => new JsonSerializerSettings { Converters = { sanitization } });
app.MapControllers();

app.Run();
