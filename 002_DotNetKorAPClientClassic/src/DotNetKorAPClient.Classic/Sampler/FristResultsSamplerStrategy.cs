/*
 * Returns the first count matches in result order, loading pages from 1 onward until enough are
 * gathered.
 */
using DotNetKorAPClient.Sampler.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DotNetKorAPClient.Sampler
{
    public class FristResultsSamplerStrategy : AbstractSamplerStrategy
    {
        public FristResultsSamplerStrategy(KwicSearch kwicSearch) : base(kwicSearch) { }

        public override IEnumerable<MatchInfo> GetMatchInfos(int count)
        {
            // A count of up to 25 uses whatever page is current, which is not necessarily page 1.
            if (count <= 25)
                return _kwicSearch.CurrentPage.Matches.Take(count).Select(m => m.MatchInfo);

            List<MatchInfo> list = new List<MatchInfo>();

            // MaxPages stops the loop when the results run out before count is reached.
            for (int i = 1, n = _kwicSearch.MaxPages; list.Count < count && i <= n; i++)
            {
                _kwicSearch.SetPage(i);
                list.AddRange(_kwicSearch.CurrentPage.Matches.Select(m => m.MatchInfo));
            }

            return list.Take(count);
        }
    }
}
