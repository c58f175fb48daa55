/*
 * Search result metadata as returned with each page. KwicSearch reads TotalResults from page 1 to
 * compute MaxPages with a fixed page size of 25.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class Meta
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("startIndex")]
        public int StartIndex { get; set; }

        [JsonProperty("timeout")]
        public int Timeout { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("fields")]
        public IList<string> Fields { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("benchmark")]
        public string Benchmark { get; set; }

        /// <summary>
        /// Deserialized as an int and widened to long by KwicSearch.
        /// </summary>
        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("serialQuery")]
        public string SerialQuery { get; set; }

        [JsonProperty("itemsPerPage")]
        public int ItemsPerPage { get; set; }
    }
}
