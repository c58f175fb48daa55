// Stand-in for the KorAP search engine: searches the small made-up corpus in corpus.txt and answers
// in the shape of the KorAP API v1.0 (KoralQuery, match IDs, snippets) that DotNetKorAPClient.Classic reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace KorAPServer
{
    public class Corpus
    {
        private const int ItemsPerPage = 25;

        private readonly List<Text> _texts = new List<Text>();

        private Corpus() { }

        // corpus.txt: "@CORPUS/DOC/TEXT" with tab-separated "field=value" metadata starts a text,
        // each following line is a sentence of "word_lemma_POS" tokens (foundry tt), "#" lines are comments.
        public static Corpus Load()
        {
            var corpus = new Corpus();

            using (var reader = new StreamReader(typeof(Corpus).Assembly.GetManifestResourceStream("corpus.txt")))
            {
                string line;
                var sentence = 0;

                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;

                    if (line.StartsWith("@"))
                    {
                        var parts = line.Substring(1).Split('\t');
                        var sigle = parts[0].Split('/');
                        var fields = parts.Skip(1).Select(x => x.Split(new[] { '=' }, 2)).ToDictionary(x => x[0], x => x[1]);
                        fields["corpusSigle"] = sigle[0];
                        fields["docSigle"] = sigle[0] + "/" + sigle[1];
                        fields["textSigle"] = parts[0];
                        corpus._texts.Add(new Text { Fields = fields });
                        continue;
                    }

                    sentence++;
                    corpus._texts.Last().Tokens.AddRange(line.Split(' ').Select(x => x.Split('_'))
                        .Select(x => new Token { Word = x[0], Lemma = x[1], Pos = x[2], Sentence = sentence }));
                }
            }

            return corpus;
        }

        public JObject Search(string q, string ql, string context, string cq, bool cutoff, int page)
        {
            q = q ?? "";
            // Only a one-token term such as [tt/p=NN] or a bare word is understood here, and
            // anything else throws. KorAP itself parses the whole Poliqarp language, with token
            // sequences, regular expressions and operators.
            var term = Regex.Match(q, @"^\[(?:(\w+)/)?(\w+)=([^\]\s]+)\]$");

            string foundry = null, layer = "orth", key = q;

            if (ql == "poliqarp" && term.Success)
            {
                foundry = term.Groups[1].Success ? term.Groups[1].Value : null;
                layer = term.Groups[2].Value;
                key = term.Groups[3].Value;
            }
            else if (!Regex.IsMatch(q, @"^[^\s\[\]=]+$"))
            {
                throw new ArgumentException("Unparsable query: " + q);
            }

            var window = Regex.Match(context ?? "", "^([0-9]+)-token,([0-9]+)-token$");

            if (!window.Success && context != "sentence")
                throw new ArgumentException("Unparsable context: " + context);

            if (page < 1)
                throw new ArgumentException("Page out of range");

            var conditions = (cq ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(new[] { '=' }, 2).Select(y => y.Trim()).ToArray()).ToList();

            if (conditions.Any(x => x.Length != 2 || x[0].Length == 0))
                throw new ArgumentException("Unparsable corpus query: " + cq);

            var hits = (from text in _texts
                        where conditions.All(x => text.Fields.TryGetValue(x[0], out var value) && value == x[1])
                        from position in Enumerable.Range(0, text.Tokens.Count)
                        where text.Tokens[position].Get(foundry, layer) == key
                        select (text, position)).ToList();

            var before = window.Success ? int.Parse(window.Groups[1].Value) : int.MaxValue;
            var after = window.Success ? int.Parse(window.Groups[2].Value) : int.MaxValue;
            var matches = new JArray();

            foreach (var (text, position) in hits.Skip((page - 1) * ItemsPerPage).Take(ItemsPerPage))
            {
                var sentence = text.Tokens[position].Sentence;
                var left = text.Tokens.Take(position).Skip(position - before).Where(x => window.Success || x.Sentence == sentence);
                var right = text.Tokens.Skip(position + 1).Take(after).Where(x => window.Success || x.Sentence == sentence);

                var match = text.Json(position, position + 1);
                match["hasSnippet"] = true;
                match["snippet"] = "<span class=\"context-left\">" + string.Concat(left.Select(x => x.Word + " ")) + "</span>"
                    + "<span class=\"match\"><mark>" + text.Tokens[position].Word + "</mark></span>"
                    + "<span class=\"context-right\">" + string.Concat(right.Select(x => " " + x.Word)) + "</span>";
                matches.Add(match);
            }

            var docs = conditions.Select(x => new JObject
            {
                ["@type"] = "koral:doc", ["key"] = x[0], ["value"] = x[1], ["match"] = "match:eq"
            }).ToList();

            return new JObject
            {
                ["@context"] = "http://korap.ids-mannheim.de/ns/koral/0.3/context.jsonld",
                ["meta"] = new JObject
                {
                    ["count"] = ItemsPerPage,
                    ["startIndex"] = (page - 1) * ItemsPerPage,
                    ["itemsPerPage"] = ItemsPerPage,
                    ["context"] = context,
                    ["totalResults"] = cutoff ? -1 : hits.Count
                },
                ["query"] = new JObject
                {
                    ["@type"] = "koral:token",
                    ["wrap"] = new JObject
                    {
                        ["@type"] = "koral:term", ["foundry"] = foundry, ["layer"] = layer, ["key"] = key, ["match"] = "match:eq"
                    }
                },
                ["collection"] = docs.Count == 0 ? null
                    : docs.Count == 1 ? docs[0]
                    : new JObject { ["@type"] = "koral:docGroup", ["operation"] = "operation:and", ["operands"] = new JArray(docs) },
                ["matches"] = matches
            };
        }

        public JObject MatchInfo(string textSigle, int start, int end, string foundry)
        {
            var text = _texts.FirstOrDefault(x => x.Fields["textSigle"] == textSigle);

            if (text == null || start >= end || end > text.Tokens.Count)
                throw new KeyNotFoundException("Unknown text or range");

            // Only foundry tt with layers l and p is returned here. KorAP's match info can carry
            // annotations from several foundries.
            var layers = foundry == "*" || foundry == "tt" ? new[] { "l", "p" } : new string[0];
            var tokens = text.Tokens.Skip(start).Take(end - start).Select(token =>
                string.Concat(layers.Select(x => $"<span title=\"tt/{x}:{token.Get("tt", x)}\">"))
                + token.Word + string.Concat(layers.Select(x => "</span>")));

            var matchInfo = text.Json(start, end);
            matchInfo["snippet"] = "<span class=\"match\"><mark>" + string.Join(" ", tokens) + "</mark></span>";
            return matchInfo;
        }

        private class Text
        {
            public Dictionary<string, string> Fields { get; set; }
            public List<Token> Tokens { get; } = new List<Token>();

            public JObject Json(int start, int end)
            {
                var json = new JObject { ["matchID"] = $"match-{Fields["textSigle"]}-p{start}-{end}" };

                foreach (var field in Fields)
                    json[field.Key] = field.Value;

                return json;
            }
        }

        private class Token
        {
            public string Word { get; set; }
            public string Lemma { get; set; }
            public string Pos { get; set; }
            public int Sentence { get; set; }

            public string Get(string foundry, string layer)
            {
                if (layer == "orth")
                    return Word;

                if (foundry != null && foundry != "tt")
                    return null;

                return layer == "l" ? Lemma : layer == "p" ? Pos : null;
            }
        }
    }
}
