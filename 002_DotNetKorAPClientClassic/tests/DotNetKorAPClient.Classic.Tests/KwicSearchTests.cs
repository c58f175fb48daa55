using System;
using System.Linq;
using Xunit;
using static DotNetKorAPClient.KwicSearch;

namespace DotNetKorAPClient.Tests
{
    [Collection("Auth")]
    public class KwicSearchTests
    {
        private readonly StandInFixture _standIn;

        public KwicSearchTests(StandInFixture standIn) => _standIn = standIn;

        [Fact]
        public void Create_LoadsFirstPageAndCountsPages()
        {
            var search = KwicSearch.Create(_standIn.SignIn("tester"), "[tt/p=NN]", QueryLanguage.poliqarp);

            // At 25 hits a page, 78 hits need 4 pages: three full pages hold 75, and page 4 holds
            // the 3 that are left.
            Assert.Equal(78, search.TotalResults);
            Assert.Equal(4, search.MaxPages);
            // The term [tt/p=NN] comes back in the KoralQuery wrap as foundry tt, layer p, key NN.
            Assert.Equal(("tt", "p", "NN"), (search.KoralQuery.Wrap.Foundry, search.KoralQuery.Wrap.Layer, search.KoralQuery.Wrap.Key));
            Assert.Null(search.Collection);
            Assert.Equal(25, search.CurrentPage.Matches.Count);

            // Moving to the last page must keep TotalResults unchanged.
            search.SetPage(4);

            Assert.Equal(4, search.CurrentPage.PageId);
            Assert.Equal(3, search.CurrentPage.Matches.Count);
            Assert.Equal(78, search.TotalResults);
        }

        [Fact]
        public void LoadPage_OutOfRange_Throws()
        {
            var search = KwicSearch.Create(_standIn.SignIn("tester"), "Hund", QueryLanguage.poliqarp);

            Assert.Equal(1, search.MaxPages);
            // Each bound gives its own message, so the test only checks that the message contains
            // the bound that failed.
            Assert.Contains("page < 1", Assert.Throws<Exception>(() => search.LoadPage(0)).Message);
            Assert.Contains("page > MaxPages", Assert.Throws<Exception>(() => search.SetPage(2)).Message);
        }

        [Fact]
        public void Create_WithRefusedToken_Throws()
        {
            var error = Assert.Throws<Exception>(() => KwicSearch.Create(Auth.Create("Bearer not-issued"), "Hund", QueryLanguage.poliqarp));

            Assert.Equal("Error loading page", error.Message);
        }

        [Fact]
        public void Create_WithCorpusQuery_NarrowsTheHits()
        {
            // Two conditions joined by & come back as a koral:docGroup with operation:and; a
            // single condition would come back as one koral:doc.
            var search = KwicSearch.Create(_standIn.SignIn("tester"), "[tt/p=NN]", QueryLanguage.poliqarp, corpusQuery: "corpusSigle=ZEI & pubPlace=Hamburg");

            Assert.Equal(29, search.TotalResults);
            Assert.All(search.CurrentPage.Matches, m => Assert.Equal("ZEI", m.CorpusSigle));
            Assert.Equal(("koral:docGroup", "operation:and"), (search.Collection.Type, search.Collection.Operation));
        }

        [Fact]
        public void SnippetClean_SplitsLeftContextHitAndRightContext()
        {
            var search = KwicSearch.Create(_standIn.SignIn("tester"), "Hund", QueryLanguage.poliqarp, "2-token,2-token");

            Assert.Equal(new[] { "Der ", "Hund", " läuft über" }, search.CurrentPage.Matches[0].SnippetClean);
        }

        [Fact]
        public void MatchInfo_GivesMetadataAndLayersPerToken()
        {
            var auth = _standIn.SignIn("tester");
            var info = KwicSearch.Create(auth, "[tt/l=Hund]", QueryLanguage.poliqarp).CurrentPage.Matches[0].MatchInfo;

            Assert.Equal(("Anna Berger", "Am Fluss", "Mannheim", "BSP/A01/00001"), (info.Author, info.Title, info.PubPlace, info.Sigle));
            Assert.Equal(new DateTime(2001, 4, 12), info.Date);
            // A hit of one token gives exactly one LayerData entry.
            Assert.Equal("NN", info.LayerData.Single()["tt"]["p"]);

            // The range p0-2 ends before token 2, so it covers tokens 0 and 1. Layer "-" of
            // foundry "-" holds the surface word.
            var range = MatchInfo.Create(auth, "BSP", "A01", "00001", "p0-2");

            Assert.Equal(new[] { "Der", "Hund" }, range.LayerData.Select(t => t["-"]["-"]));
            Assert.Equal(new[] { "der", "Hund" }, range.LayerData.Select(t => t["tt"]["l"]));
            Assert.Throws<Exception>(() => MatchInfo.Create(auth, "BSP", "A01", "99999", "p0-2"));
        }
    }
}
