/*
 * Provides a classic Lucene query parser pinned to Lucene 4.8 behaviour, taking only a default
 * field name and an analyzer.
 */
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Util;
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Documents;
using Lucene.Net.Search;

namespace Obridor.iShareData.Search
{
    public class CustomQueryParser : QueryParser
    {
        public CustomQueryParser(string f, Analyzer analyser) : base(LuceneVersion.LUCENE_48, f, analyser)
        {
        }
    }
}
