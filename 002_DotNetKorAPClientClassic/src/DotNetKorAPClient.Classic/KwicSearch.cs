/*
 * Runs a keyword-in-context search and pages through its results, with 25 per page as the page
 * math assumes. Create builds the query string once and loads page 1, which fixes TotalResults,
 * MaxPages and the query and collection descriptions; later SetPage calls only replace
 * CurrentPage. Each loaded match gets the Auth so that it can fetch its details lazily.
 */
using Newtonsoft.Json;
using System;
using System.Web;
using DotNetKorAPClient.Model;

namespace DotNetKorAPClient
{
    public class KwicSearch
    {
        private Auth _auth;
        private string _urlBase;

        public int MaxPages { get; private set; } = -1;

        private KwicSearch() { }

        public static KwicSearch Create(Auth auth, string query, QueryLanguage queryLanguage, string context = "sentence", string corpusQuery = null)
        {
            // The enum member name is sent as ql, e.g. poliqarp.
            var url = $"/search?q={HttpUtility.UrlEncode(query)}&ql={queryLanguage}&context={context}";

            if (corpusQuery != null)
                url += "&cq=" + HttpUtility.UrlEncode(corpusQuery);

            var kwicSearch = new KwicSearch()
            {
                _auth = auth,
                _urlBase = url
            };

            kwicSearch.SetPage(1);

            return kwicSearch;
        }

        public KwicPage CurrentPage { get; private set; }
        public long TotalResults { get; private set; }
        public Model.KwicPageInfo.Query KoralQuery { get; private set; }
        public Model.KwicPageInfo.Collection Collection { get; private set; }

        public void SetPage(int page)
        {
            CurrentPage = LoadPage(page);

            if (page == 1)
            {
                TotalResults = CurrentPage.Meta.TotalResults;
                // Ceiling division: 51 results give (51 + 24) / 25 = 3 pages, and 0 results give
                // 0.
                MaxPages = (int)((TotalResults + 24) / 25);
                KoralQuery = CurrentPage.Query;
                Collection = CurrentPage.Collection;
            }
        }

        public KwicPage LoadPage(int page)
        {
            if (page < 1)
                throw new Exception("Page out of range (page < 1)");
            
            // MaxPages is -1 until page 1 has loaded, so the first load skips this check; with 0
            // results Math.Max still allows page 1.
            if (MaxPages > -1 && page > Math.Max(MaxPages, 1))
                throw new Exception("Page out of range (page > MaxPages)");

            // A bool interpolates as True or False, so page 1 sends cutoff=False and every later
            // page sends cutoff=True.
            var url = _urlBase + $"&cutoff={page != 1}&page={page}";
            var response = _auth.NewRequest(url, RestSharp.Method.Get);

            if (!response.IsSuccessful)
                throw new Exception("Error loading page");

            var kwicPage = JsonConvert.DeserializeObject<KwicPage>(response.Content);
            kwicPage.PageId = page;

            foreach (var match in kwicPage.Matches)
                match.Register(_auth);

            return kwicPage;
        }

        public enum QueryLanguage
        {
            poliqarp, cosmas2, annisql, cql, fcsql
        }
    }
}
