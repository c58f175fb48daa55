/*
 * Loads the detailed annotation view of one match and turns its HTML snippet into per-token layer
 * tables. A match is addressed by corpus, document, text and range, given either directly or split
 * out of a search match's ID; Create sends the request and ParseResponse fills the metadata and
 * LayerData. Each LayerData entry is one token: a dictionary from foundry to a dictionary from
 * layer key to value, plus a "-" foundry whose "-" key holds the token text. The publication date
 * is parsed leniently and falls back to DateTime.MinValue.
 */
using Newtonsoft.Json;
using DotNetKorAPClient.Model;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace DotNetKorAPClient
{
    public class MatchInfo
    {
        private Auth _auth;

        private MatchInfo() { }

        public Dictionary<string, Dictionary<string, string>>[] LayerData { get; internal set; }
        public string Corpus { get; private set; }
        public string Document { get; private set; }
        public string Text { get; private set; }
        public string Sigle { get; private set; }
        public string Range { get; private set; }
        public string Foundry { get; private set; }
        public string Author { get; private set; }
        public string PubPlace { get; private set; }
        public string Title { get; private set; }
        public DateTime Date { get; private set; }

        public static MatchInfo Create(Auth auth, string corpus, string document, string text, string range, string foundry = "*")
        {
            var response = auth.NewRequest($"/corpus/{corpus}/{document}/{text}/{range}?foundry={foundry}", RestSharp.Method.Get);

            // Unlike a search page load, a failure here throws with the HTTP status in the
            // message.
            if (!response.IsSuccessStatusCode)
                throw new Exception($"Error loading match info: {response.StatusCode} {response.StatusDescription}");

            var matchInfo = new MatchInfo()
            {
                _auth = auth,
                Corpus = corpus,
                Document = document,
                Text = text,
                Range = range,
                Foundry = foundry
            };

            matchInfo.ParseResponse(response);

            return matchInfo;
        }

        public static MatchInfo Create(Auth auth, Model.KwicPageInfo.Match match, string foundry = "*")
        {
            // Example: "match-A/B/C-p1-2" loses "match-" and splits into A, B and "C-p1-2"; the
            // first dash piece, C, is the text, and the rest rejoined gives the range "p1-2".
            var def = match.MatchID.Replace("match-", "").Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            var corpus = def[0];
            var doc = def[1];
            var suff = def[2].Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            var text = suff[0];
            var range = string.Join("-", suff.Skip(1));

            return Create(auth, corpus, doc, text, range, foundry);
        }

        private void ParseResponse(RestSharp.RestResponse response)
        {
            var helper = JsonConvert.DeserializeObject<MatchInfoHelper>(response.Content);

            Author = helper.Author;
            PubPlace = helper.PubPlace;
            Title = helper.Title;
            Date = helper.DateParsed;
            Sigle = helper.Sigle;

            List<Dictionary<string, Dictionary<string, string>>> layers = new List<Dictionary<string, Dictionary<string, string>>>();

            var doc = new HtmlDocument();
            // The <mark> tags are removed and a single root element is added, so that the token
            // spans sit at /xml/span/span.
            doc.LoadHtml("<xml>" + helper.Snippet.Replace("<mark>", "").Replace("</mark>", "") + "</xml>");

            // Each selected span is treated as one token, and its nested child spans as further
            // annotations of it.
            foreach (var basicSpan in doc.DocumentNode.SelectNodes("/xml/span/span"))
            {
                var dict = new Dictionary<string, Dictionary<string, string>>();
                dict.Add("-", new Dictionary<string, string>());

                var next = basicSpan;

                // Walks down the chain of nested spans, one annotation per level, until a level
                // has no title or no span child.
                while (next is not null && next.Name == "span")
                {
                    try
                    {
                        // Backslashes and double quotes are stripped before splitting.
                        var title = next.GetAttributeValue("title", "").Replace("\\", "").Replace("\"", "");

                        if (string.IsNullOrEmpty(title))
                        {
                            next = null;
                            continue;
                        }

                        // Titles have the form foundry/layer:value: "f/p:N" gives foundry f, key p
                        // and value N, and "f/m:a:b" keeps the value "a:b" by rejoining on colons.
                        var split = title.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                        var foundry = split[0];
                        title = String.Join("/", split.Skip(1));
                        split = title.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                        var key = split[0];
                        var value = string.Join(":", split.Skip(1));

                        // A repeated foundry and key keeps the last value seen.
                        if (dict.ContainsKey(foundry))
                        {
                            if (dict[foundry].ContainsKey(key))
                            {
                                dict[foundry][key] = value;
                            }
                            else
                            {
                                dict[foundry].Add(key, value);
                            }
                        }
                        else
                        {
                            dict.Add(foundry, new Dictionary<string, string>()
                            {
                                { key, value }
                            });
                        }

                        var curr = next;
                        next = next.ChildNodes.FirstOrDefault(x => x.Name == "span");

                        // Only a span with a title and no span child records the token text, so a
                        // token whose chain ends on an untitled span gets no "-" text.
                        if (next is null)
                        {
                            dict["-"].Add("-", curr.InnerText); // POS content
                        }
                    }
                    catch
                    {
                        // Any parse failure, such as a title without a slash, ends this token's
                        // walk but keeps what it has already collected.
                        next = null;
                    }
                }

                layers.Add(dict);
            }

            LayerData = layers.ToArray();
        }

        private class MatchInfoHelper
        {
            [JsonProperty("snippet")]
            public string Snippet { get; set; }
            
            [JsonProperty("textSigle")]
            public string Sigle { get; set; }

            [JsonProperty("author")]
            public string Author { get; set; }
            
            [JsonProperty("pubPlace")]
            public string PubPlace { get; set; }
            
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("pubDate")]
            public string Date { get; set; }

            public DateTime DateParsed
            {
                get
                {
                    try
                    {
                        // Expects year-month-day: "2001-05-17" gives that date, while "2001-05", a
                        // null value or an invalid day yields MinValue.
                        var parts = Date.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                        return new DateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
                    }
                    catch
                    {
                        return DateTime.MinValue;
                    }
                }
            }
        }
    }
}
