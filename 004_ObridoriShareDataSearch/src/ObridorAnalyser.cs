/*
 * Supplies an analyzer that hands every field to one StandardAnalyzer using Lucene's English
 * stop-word list, so words such as and, or and the are dropped from the tokens.
 */
using System.Collections;
using System.Linq;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;

namespace Obridor.iShareData.Search
{
    public class ObridorAnalyser : AnalyzerWrapper
    {
        private readonly CharArraySet stopSet;
        private readonly string[] stopWords;

        public ObridorAnalyser() : base()
        {
            stopWords = StopAnalyzer.ENGLISH_STOP_WORDS_SET.ToArray();
            stopSet = StopFilter.MakeStopSet(LuceneVersion.LUCENE_48, stopWords);
        }

        // StandardAnalyzer is sealed in Lucene.Net 4.8, so this wraps one instead of deriving from it.
        private StandardAnalyzer standard;
        /// <summary>
        /// Created on the first request and then reused for all fields.
        /// </summary>
        protected override Analyzer GetWrappedAnalyzer(string fieldName) => standard ??= new StandardAnalyzer(LuceneVersion.LUCENE_48, stopSet);
    }
}
