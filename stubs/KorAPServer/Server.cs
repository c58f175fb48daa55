// Stand-in for the KorAP API server (/api/v1.0) and the OWID OAuth2 sign-in service (/api/oauth2),
// written from what DotNetKorAPClient.Classic calls. The sign-in is a plain stand-in: opening the
// login URL signs its state in, no password asked. The KorAP routes search the corpus in corpus.txt.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace KorAPServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _states = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        private readonly Corpus _corpus = Corpus.Load();

        private Server() { }

        public static Server Create(int port)
        {
            var server = new Server();
            server._listener.Prefixes.Add($"http://localhost:{port}/");
            server._listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        public void Dispose() => _listener.Close();

        private void Listen()
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            string body;

            try
            {
                (status, body) = Route(context.Request);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
            {
                (status, body) = (400, ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                (status, body) = (404, ex.Message);
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = body.StartsWith("{") ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, string) Route(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            var query = request.QueryString;
            var state = query["state"] ?? "";

            switch (path)
            {
                case "/api/oauth2/new":
                    state = Guid.NewGuid().ToString("N");
                    _states[state] = null;
                    return (200, $"{request.Url.GetLeftPart(UriPartial.Authority)}/api/oauth2/login?state={state}");
                case "/api/oauth2/login":
                    if (!_states.ContainsKey(state))
                        throw new KeyNotFoundException("Unknown state");
                    _states[state] = query["user"] ?? "guest";
                    return (200, "Signed in, this window can be closed.");
                case "/api/oauth2/fetch":
                    if (!_states.TryGetValue(state, out var signedIn) || signedIn == null || !_states.TryRemove(state, out _))
                        return (403, "Not signed in");
                    var token = Guid.NewGuid().ToString("N");
                    _tokens[token] = signedIn;
                    return (200, token);
            }

            if (!path.StartsWith("/api/v1.0/"))
                throw new KeyNotFoundException("Unknown route");

            var bearer = request.Headers["Authorization"] ?? "";
            if (!bearer.StartsWith("Bearer ") || !_tokens.TryGetValue(bearer.Substring(7), out var user))
                return (401, "Unauthorized");

            if (path == "/api/v1.0/user/info")
                return (200, new JObject { ["username"] = user }.ToString());

            if (path == "/api/v1.0/search")
                return (200, _corpus.Search(query["q"], query["ql"], query["context"], query["cq"],
                    string.Equals(query["cutoff"], "true", StringComparison.OrdinalIgnoreCase), int.Parse(query["page"] ?? "1")).ToString());

            var match = Regex.Match(path, "^/api/v1.0/corpus/([^/]+/[^/]+/[^/]+)/p([0-9]+)-([0-9]+)$");
            if (match.Success)
                return (200, _corpus.MatchInfo(match.Groups[1].Value, int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value), query["foundry"] ?? "*").ToString());

            throw new KeyNotFoundException("Unknown route");
        }
    }
}
