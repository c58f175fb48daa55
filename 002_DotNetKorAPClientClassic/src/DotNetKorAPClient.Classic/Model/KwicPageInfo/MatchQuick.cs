/*
 * Minimal JSON shape that holds only a match snippet.
 */
using Newtonsoft.Json;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class MatchQuick
    {
        [JsonProperty("snippet")]
        public string Snippet { get; set; }
    }
}
