/*
 * Query description returned with a search, holding its type and wrapped term.
 */
using Newtonsoft.Json;
using System;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class Query
    {
        [JsonProperty("@type")]
        public string Type { get; set; }

        [JsonProperty("wrap")]
        public Wrap Wrap { get; set; }
    }
}
