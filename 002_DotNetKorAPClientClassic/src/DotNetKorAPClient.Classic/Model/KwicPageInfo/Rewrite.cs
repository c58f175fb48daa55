/*
 * Describes one rewrite applied to a query or collection, with its type, source, operation and
 * scope as given in the JSON.
 */
using Newtonsoft.Json;
using System;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class Rewrite
    {
        [JsonProperty("@type")]
        public string Type { get; set; }

        [JsonProperty("src")]
        public string Src { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }
    }
}
