using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Velnelin.Cloud.App.Tools.ApiClient;
using VelnelinCloudServer;

namespace CloudApi.Tests
{
    /// <summary>
    /// The stand-in server on a free port of 127.0.0.1, seeded from its records.json, and a client
    /// signed in with the seeded client credentials.
    /// </summary>
    public class CloudServerFixture : IDisposable
    {
        public static readonly Guid TenantId = new Guid("5b0e2c8e-6f51-4a8b-9a3e-2d7c1f4e9a10");

        public CloudServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Server = new CloudServer(BaseUrl, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "records.json"));
            Server.Start();
            Client = new VelnelinCloudAppToolsApiClient(BaseUrl, true, BaseUrl + "token", "tools-example", "example-secret", "tools", TenantId);
        }

        public string BaseUrl { get; }

        public CloudServer Server { get; }

        public VelnelinCloudAppToolsApiClient Client { get; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
