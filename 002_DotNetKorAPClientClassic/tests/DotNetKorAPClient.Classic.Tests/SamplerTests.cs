/*
 * Checks the two samplers against the full list of hits. The results are compared as match IDs
 * rebuilt from the MatchInfos.
 */
using System.Linq;
using DotNetKorAPClient.Sampler;
using Xunit;
using static DotNetKorAPClient.KwicSearch;

namespace DotNetKorAPClient.Tests
{
    [Collection("Auth")]
    public class SamplerTests
    {
        private readonly StandInFixture _standIn;

        public SamplerTests(StandInFixture standIn) => _standIn = standIn;

        /// <summary>
        /// Rebuilds the search's MatchID from a MatchInfo, so a sample can be compared with the
        /// hits of LoadPage.
        /// </summary>
        private static string Id(MatchInfo info) => $"match-{info.Sigle}-{info.Range}";

        [Fact]
        public void FristResults_TakesTheFirstHitsWithinPageOneAndAcrossPages()
        {
            var search = KwicSearch.Create(_standIn.SignIn("tester"), "[tt/p=NN]", QueryLanguage.poliqarp);
            // The expected order is all hits of page 1, then those of page 2.
            var firstHits = search.LoadPage(1).Matches.Concat(search.LoadPage(2).Matches).Select(m => m.MatchID).ToList();
            var sampler = new FristResultsSamplerStrategy(search);

            Assert.Equal(firstHits.Take(3), sampler.GetMatchInfos(3).Select(Id));
            // Asking for 30, more than one page of 25, makes the sampler go on to page 2.
            Assert.Equal(firstHits.Take(30), sampler.GetMatchInfos(30).Select(Id));
        }

        [Fact]
        public void FisherYates_DrawsDistinctHitsFromSeveralPages()
        {
            var search = KwicSearch.Create(_standIn.SignIn("tester"), "[tt/p=NN]", QueryLanguage.poliqarp);
            // Maps each hit's ID to its page across all 4 pages, to tell which pages a sample came
            // from.
            var pageOf = Enumerable.Range(1, search.MaxPages)
                .SelectMany(page => search.LoadPage(page).Matches.Select(m => (m.MatchID, page))).ToDictionary(x => x.MatchID, x => x.page);

            var drawn = new FisherYatesSamplerStrategy(search).GetMatchInfos(20).Select(Id).ToList();

            Assert.Equal(20, drawn.Distinct().Count());
            // At least two pages among the 20 drawn shows the draw is not confined to one page.
            Assert.True(drawn.Select(id => pageOf[id]).Distinct().Count() > 1);
        }

        [Fact]
        public void FisherYates_ReturnsTheAvailableHitsWhenThereAreFewerThanCount()
        {
            var auth = _standIn.SignIn("tester");
            var search = KwicSearch.Create(auth, "Hund", QueryLanguage.poliqarp);

            // "Hund" has fewer than 10 hits, so asking for 10 gives each hit once.
            Assert.Equal(search.TotalResults, new FisherYatesSamplerStrategy(search).GetMatchInfos(10).Select(Id).Distinct().Count());
            // "Katze" has no hits, so the sample is empty.
            Assert.Empty(new FisherYatesSamplerStrategy(KwicSearch.Create(auth, "Katze", QueryLanguage.poliqarp)).GetMatchInfos(3));
        }
    }
}
