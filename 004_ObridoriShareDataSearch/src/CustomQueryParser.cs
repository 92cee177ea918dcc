using Lucene.Net.QueryParsers;
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Documents;
using Lucene.Net.Search;

namespace Obridor.iShareData.Search
{
    public class CustomQueryParser : QueryParser
    {
        public CustomQueryParser(string f, Analyzer analyser) : base(f, analyser)
        {
        }
    }
}
