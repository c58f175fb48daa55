/*
 * Inner term of a search query description: what is matched, in which layer, key and foundry, and
 * any rewrites applied to it, all kept as the JSON's raw strings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class Wrap
    {
        [JsonProperty("@type")]
        public string Type { get; set; }

        [JsonProperty("match")]
        public string Match { get; set; }

        [JsonProperty("layer")]
        public string Layer { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("foundry")]
        public string Foundry { get; set; }

        [JsonProperty("rewrites")]
        public IList<Rewrite> Rewrites { get; set; }
    }
}
