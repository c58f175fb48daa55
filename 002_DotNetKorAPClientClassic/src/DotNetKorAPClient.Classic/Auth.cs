/*
 * Obtains and holds a bearer token for the corpus search API and sends authorized requests with
 * it. A token comes either directly from the caller or from a browser sign-in: a helper service
 * hands out a sign-in URL, and SignIn later exchanges that URL's state query parameter for the
 * token. All instances share one static RestClient, and environment variables can override both
 * base URLs. A token counts as valid for 23 hours after it is set, and NewRequest attaches it to
 * every call that KwicSearch, MatchInfo and UserInfo make.
 */
using RestSharp;
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using static System.Net.WebRequestMethods;
using Method = RestSharp.Method;

namespace DotNetKorAPClient
{
    public class Auth : IDisposable
    {
        private static RestClientOptions _options = new RestClientOptions();

        private static RestClient _client = new RestClient(_options);
        private static string _baseUrlOwid = Environment.GetEnvironmentVariable("OWID_OAUTH2_URL") ?? "https://www.owid.de/api/oauth2";
        private static string _baseUrlKorAP = Environment.GetEnvironmentVariable("KORAP_API_URL") ?? "https://korap.ids-mannheim.de/api/v1.0";

        private string _authUrl;
        private string _authState;

        private string _bearerToken;
        /// <summary>
        /// Starts at the creation time, so an instance that never receives a token is never
        /// reported as signed in.
        /// </summary>
        private DateTime _timestamp = DateTime.Now;

        private Auth() { }

        public static Auth Create(string token)
        {
            // Accepts a full header value: "Bearer abc" becomes "abc", since NewRequest adds the
            // prefix again.
            if (token.StartsWith("Bearer "))
                token = token.Substring(7);

            return new Auth()
            {
                _authState = null,
                _authUrl = null,
                _bearerToken = token,
                _timestamp = DateTime.Now.AddHours(23)
            };
        }

        public static Auth Create(out string urlToOpen)
        {
            var request = new RestRequest(_baseUrlOwid + "/new");
            var response = _client.Execute(request);

            urlToOpen = response.Content;

            // The body must be a plain-text absolute URL; an error status, an empty body or any
            // other text fails here.
            if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(urlToOpen) || !urlToOpen.StartsWith("http"))
                throw new Exception("OWID-OAUTH2 not available");

            // The state parameter is the key that SignIn later exchanges for the token.
            return new Auth()
            {
                _authUrl = urlToOpen,
                _authState = HttpUtility.ParseQueryString(new Uri(urlToOpen).Query).Get("state")
            };
        }

        public static Auth Create()
        {
            var auth = Create(out var authUrl);

            var startInfo = new ProcessStartInfo(authUrl)
            {
                UseShellExecute = true,
                Verb = "open"
            };

            // Process.Start returns null when no new process is started, and then there is no
            // wait; SignIn runs right after, and callers can check IsSignedIn.
            Process.Start(startInfo)?.WaitForExit();

            auth.SignIn();

            return auth;
        }

        public bool SignIn()
        {
            // Returns false without a request when there is no pending browser sign-in, as after a
            // successful SignIn or for a token-created instance.
            if (_authState == null)
                return false;

            var request = new RestRequest(_baseUrlOwid + "/fetch?state=" + _authState);
            var response = _client.Execute(request);

            if (!response.IsSuccessStatusCode)
                return false;

            // State is cleared before the token is checked, so an empty body still uses it up and
            // later calls return false at once.
            _authUrl = _authState = null;
            _bearerToken = response.Content;

            if (string.IsNullOrEmpty(_bearerToken))
                return false;

            _timestamp = DateTime.Now.AddHours(23);

            return true;
        }

        public bool IsSignedIn()
        {
            return !string.IsNullOrEmpty(_bearerToken) && _timestamp > DateTime.Now;
        }

        public void Dispose()
        {
            // Clearing the token and moving the expiry to now makes IsSignedIn return false.
            _bearerToken = null;
            _timestamp = DateTime.Now;
        }

        public string BearerToken => _bearerToken;

        public RestResponse NewRequest(string relativeUrl, Method method)
        {
            // relativeUrl must start with a slash and carry any query string; the response is
            // returned as is, whatever its status.
            var request = new RestRequest(_baseUrlKorAP + relativeUrl, method);

            request.AddHeader("Authorization", "Bearer " + _bearerToken);

            var response = _client.Execute(request);

            return response;
        }
    }
}
