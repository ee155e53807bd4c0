/*
 * Test fixture that brings up two loopback services before the tests of a class run and tears them
 * down afterwards: the stubs web app, hosted in Kestrel on a port the system picks, and a
 * redis-server process on a port found free. The constructor publishes the stub base Url, the stub
 * app's configuration and a Redis connection string, and blocks until Redis accepts TCP
 * connections, so tests can use everything at once. Redis runs with snapshots and the append-only
 * file turned off, so no data is kept between runs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace zenraLix.Tests
{
    /// <summary>
    /// Starts the stand-in servers of stubs/Servers and a real redis-server, both on loopback.
    /// </summary>
    public sealed class OutsideServers : IDisposable
    {
        private readonly WebApplicationFactory<Stubs.Servers.Program> m_stubs = new WebApplicationFactory<Stubs.Servers.Program>();
        private readonly Process m_redis;

        public OutsideServers()
        {
            m_stubs.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            m_stubs.StartServer();
            // The chosen address is known only after StartServer, so it is read back from the
            // server's addresses feature.
            Url = m_stubs.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Configuration = m_stubs.Services.GetRequiredService<IConfiguration>();

            var port = FreePort();
            m_redis = Process.Start(new ProcessStartInfo("redis-server", $"--port {port} --bind 127.0.0.1 --save \"\" --appendonly no")
            {
                RedirectStandardOutput = true
            });
            RedisConnectionString = "127.0.0.1:" + port;
            // Redis needs time to start listening; waiting here keeps the first test from failing
            // to connect.
            WaitForPort(port);
        }

        public string Url { get; }

        public IConfiguration Configuration { get; }

        public string RedisConnectionString { get; }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port)
        {
            // Up to 100 failed attempts are retried 100 ms apart, about ten seconds; after that
            // the filter no longer matches and the SocketException escapes.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    return;
                }
                catch (SocketException) when (attempt < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            m_redis.Kill();
            m_stubs.Dispose();
        }
    }
}
