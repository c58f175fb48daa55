/*
 * xunit creates this fixture once for all classes in the "Auth" collection and disposes it after
 * them. Its SignIn gives each test a signed-in Auth for a chosen user name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using KorAPServer;
using Xunit;

namespace DotNetKorAPClient.Tests
{
    // Starts the KorAP/OWID stand-in in-process and points Auth at it before Auth reads its setting.
    public class StandInFixture : IDisposable
    {
        private readonly Server _server;

        public StandInFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Environment.SetEnvironmentVariable("KORAP_API_URL", $"http://localhost:{port}/api/v1.0");
            Environment.SetEnvironmentVariable("OWID_OAUTH2_URL", $"http://localhost:{port}/api/oauth2");
            _server = Server.Create(port);
        }

        public Auth SignIn(string user)
        {
            var auth = Auth.Create(out var url);
            new WebClient().DownloadString(url + "&user=" + user);
            auth.SignIn();
            return auth;
        }

        public void Dispose() => _server.Dispose();
    }

    [CollectionDefinition("Auth")]
    public class AuthCollection : ICollectionFixture<StandInFixture> { }
}
