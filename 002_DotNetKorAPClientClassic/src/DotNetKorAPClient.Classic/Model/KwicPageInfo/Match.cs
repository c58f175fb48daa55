/*
 * One search hit as deserialized from the result JSON, plus lazy access to its detailed
 * annotations. KwicSearch registers its Auth on every match it loads; MatchInfo then uses that
 * Auth on first access and caches the result, and LayerData passes it through.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DotNetKorAPClient.Model.KwicPageInfo
{
    public class Match
    {
        private Auth _auth;
        private MatchInfo _matchInfo;

        [JsonProperty("meta")]
        public Meta Meta { get; set; }

        [JsonProperty("hasSnippet")]
        public bool HasSnippet { get; set; }

        [JsonProperty("hasTokens")]
        public bool HasTokens { get; set; }

        [JsonProperty("matchID")]
        public string MatchID { get; set; }

        [JsonProperty("textClass")]
        public string TextClass { get; set; }

        [JsonProperty("textSigle")]
        public string TextSigle { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("docSigle")]
        public string DocSigle { get; set; }

        [JsonProperty("layerInfos")]
        public string LayerInfos { get; set; }

        [JsonProperty("pubPlace")]
        public string PubPlace { get; set; }

        [JsonProperty("availability")]
        public string Availability { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("pubDate")]
        public string PubDate { get; set; }

        [JsonProperty("corpusSigle")]
        public string CorpusSigle { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("snippet")]
        public string Snippet { get; set; }

        internal void Register(Auth auth)
        {
            _auth = auth;
        }

        public string[] SnippetClean
        {
            get
            {
                // Strips the known wrapper spans and splits at <mark>: a snippet with context-left
                // "a ", match "<mark>b</mark>" and context-right " c" yields ["a ", "b", " c"].
                var spans = Snippet
                    .Replace("</span>", "")
                    .Replace("<span class=\"more\">", "")
                    .Replace("<span class=\"context-left\">", "")
                    .Replace("<span class=\"match\">", "")
                    .Replace("<span class=\"context-right\">", "")
                    .Split(new string[] { "<mark>" }, StringSplitOptions.None);

                var left = spans[0];

                // Needs at least one <mark> and a closing </mark>; otherwise the indexing throws.
                var markAndRight = spans[1].Split(new string[] { "</mark>" }, StringSplitOptions.None);

                var mark = markAndRight[0];
                var right = markAndRight[1];

                return new string[]
                {
                    left, mark, right
                };
            }
        }

        public MatchInfo MatchInfo
        {
            get
            {
                // Cached after the first load, so the request happens on first access and not when
                // the match is deserialized.
                if (_matchInfo != null)
                    return _matchInfo;

                // Returns null for matches not loaded through KwicSearch; a failed load throws
                // from MatchInfo.Create, and nothing is cached.
                if (_auth == null)
                    return null;

                _matchInfo = MatchInfo.Create(_auth, this);

                return _matchInfo;
            }
        }

        public Dictionary<string, Dictionary<string, string>>[] LayerData => MatchInfo?.LayerData;
    }
}
