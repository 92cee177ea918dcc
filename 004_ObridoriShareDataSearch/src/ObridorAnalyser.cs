using System.Collections;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;

namespace Obridor.iShareData.Search
{
    public class ObridorAnalyser : StandardAnalyzer
    {
        private readonly Hashtable stopSet;
        private readonly string[] stopWords;

        public ObridorAnalyser() : base()
        {
            stopWords = StopAnalyzer.ENGLISH_STOP_WORDS;
            stopSet = StopFilter.MakeStopSet(stopWords);
        }
    }
}
