/*
 * Picks up to count matches at random across all result pages and loads their details. It reloads
 * page 1 to get the total, shuffles all result indexes, draws count of them, groups the draws by
 * page and loads each page once, which moves the search's CurrentPage.
 */
using DotNetKorAPClient.Sampler.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DotNetKorAPClient.Sampler
{
    public class FisherYatesSamplerStrategy : AbstractSamplerStrategy
    {
        public FisherYatesSamplerStrategy(KwicSearch kwicSearch) : base(kwicSearch) { }

        public override IEnumerable<MatchInfo> GetMatchInfos(int count)
        {
            _kwicSearch.SetPage(1);

            #region Fisher-Yates shuffle

            List<int> idList = new List<int>();

            for (var i = 0; i < _kwicSearch.TotalResults; i++)
                idList.Add(i);

            var rnd = new Random();
            int randomIndex;

            // Each step moves a random element from the unshuffled front part to the end, so after
            // Count steps the list is a random permutation.
            for (int i = idList.Count; i > 0; i--)
            {
                randomIndex = rnd.Next(0, i);
                idList.Add(idList[randomIndex]);
                idList.RemoveAt(randomIndex);
            }

            List<int> pickIndexList = new List<int>();

            for (int i = 0; i < count && idList.Count > 0; i++)
            {
                randomIndex = rnd.Next(0, idList.Count);
                pickIndexList.Add(idList[randomIndex]);
                idList.RemoveAt(randomIndex);
            }

            Dictionary<int, List<int>> hitsPerPage = new Dictionary<int, List<int>>();

            foreach (var entry in pickIndexList)
            {
                // Index 57 falls on page 57 / 25 + 1 = 3, at offset 57 % 25 = 7.
                var page = entry / 25 + 1;

                if (!hitsPerPage.ContainsKey(page))
                    hitsPerPage.Add(page, new List<int>());

                hitsPerPage[page].Add(entry % 25);
            }

            List<MatchInfo> list = new List<MatchInfo>();

            foreach (var entry in hitsPerPage)
            {
                _kwicSearch.SetPage(entry.Key);

                foreach (var hit in entry.Value)
                    list.Add(_kwicSearch.CurrentPage.Matches[hit].MatchInfo);
            }

            #endregion

            return list.Take(count);
        }
    }
}
