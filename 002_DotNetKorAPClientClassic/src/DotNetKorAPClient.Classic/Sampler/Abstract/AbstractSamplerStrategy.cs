/*
 * Base for strategies that pick matches from a shared KwicSearch and return their MatchInfo.
 */
using System.Collections.Generic;

namespace DotNetKorAPClient.Sampler.Abstract
{
    public abstract class AbstractSamplerStrategy
    {
        protected KwicSearch _kwicSearch;

        public abstract IEnumerable<MatchInfo> GetMatchInfos(int count);

        protected AbstractSamplerStrategy(KwicSearch kwicSearch) => _kwicSearch = kwicSearch;
    }
}
