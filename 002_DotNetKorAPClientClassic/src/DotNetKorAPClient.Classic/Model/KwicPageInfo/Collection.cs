/*
 * JSON shapes for the collection description returned with a search and for left and right context
 * lists, whose items stay untyped objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class Collection
    {
        [JsonProperty("@type")]
        public string Type { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("rewrites")]
        public IList<Rewrite> Rewrites { get; set; }
    }

    public class Context
    {
        [JsonProperty("left")]
        public IList<object> Left { get; set; }

        [JsonProperty("right")]
        public IList<object> Right { get; set; }
    }
}
