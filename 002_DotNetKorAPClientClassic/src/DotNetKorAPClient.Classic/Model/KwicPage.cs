/*
 * One page of search results as deserialized from JSON; PageId is not part of the response, and
 * KwicSearch.LoadPage sets it to the requested page number.
 */
using DotNetKorAPClient.Model.KwicPageInfo;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DotNetKorAPClient.Model
{
    public class KwicPage
    {
        [JsonProperty("@context")]
        public string Context { get; set; }

        [JsonProperty("meta")]
        public Meta Meta { get; set; }

        [JsonProperty("query")]
        public Query Query { get; set; }

        [JsonProperty("collection")]
        public Collection Collection { get; set; }

        [JsonProperty("matches")]
        public IList<Match> Matches { get; set; }

        public int PageId { get; set; }
    }
}
