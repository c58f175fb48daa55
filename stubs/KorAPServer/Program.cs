// Stand-in for the KorAP API server and the OWID OAuth2 sign-in service, on this machine:
// mono KorAPServer.exe PORT serves both on http://localhost:PORT/ until it is stopped.
using System;
using System.Threading;

namespace KorAPServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = int.Parse(args[0]);

            using (Server.Create(port))
            {
                Console.WriteLine($"KorAP: http://localhost:{port}/api/v1.0  OWID: http://localhost:{port}/api/oauth2  (Ctrl+C stops)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
