/*
 * Runs full-text searches over a Lucene index and returns one page of hits as a DataTable. The
 * index is either on disk at the configured index directory or a RAM copy built by an Indexer. The
 * paged Search builds a query through SearchQuery and sorts by a chosen field or by relevance. It
 * widens the query when the all-terms form finds nothing or when three-pass search is configured,
 * then fills rows from stored fields, with highlighting from GetHighlighter and reformatting by
 * FormatDate. The trimmed text of the last paged search is kept in _SearchText for the
 * parameterless Search, which prints every hit to the console.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;
using Lucene.Net.Search;
using Lucene.Net.Documents;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Search.Highlight;
using Obridor.Shared.Core;

using System.IO;

using log4net;

namespace Obridor.iShareData.Search
{
    public class Searcher
    {
        /// <summary>
        /// One log4net logger shared by all instances; the paged search writes debug, info and
        /// fatal entries to it.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");
        
        private readonly RAMDirectory _RAMDir;
        private readonly SearchConfig _Config;
        private readonly string _FilePath = string.Empty;
        /// <summary>
        /// Set by each paged search and read later by the parameterless Search; it stays empty
        /// until a paged search has run.
        /// </summary>
        private string _SearchText = string.Empty;

        public Searcher(SearchConfig config)
        {
            _Config = config;
            // The on-disk index location comes from the config, so searches that don't use RAM
            // open this directory on every call.
            _FilePath = _Config.IndexDirectory;
        }

        public Searcher(XmlNode xmlDataSource)
        {
            var cfg = new SearchConfig(xmlDataSource);
            _Config = cfg;
            _FilePath = _Config.IndexDirectory;
        }

        public Searcher(XmlNode xmlDataSource, Indexer ind)
        {
            SearchConfig cfg = new SearchConfig(xmlDataSource);
            _Config = cfg;  
            _FilePath = _Config.IndexDirectory;

            // Only this constructor fills _RAMDir, so Search with useRAMDir set to true needs a
            // Searcher built this way.
            _RAMDir = ind.CreateIndexInRAM();
        }

        #region Searching

        public DataTable Search(string sSearchText, string sOrderBy, bool bAscDesc, int pageNum, int pageRecs)
        {
            // Always searches the on-disk index.
            return Search(sSearchText, sOrderBy, bAscDesc, pageNum, pageRecs, false);
        }

        public DataTable Search(string text, string orderBy, bool ascending, int pageNumber, int recordsPerPage, bool useRAMDir)
        {
            IndexSearcher fsSearch = null;
            Lucene.Net.Store.Directory dirSearch = null;
            try
            {
                // The trimmed text is stored before any Lucene work, so it is kept even if the
                // search later throws.
                text = text.Trim();
                _SearchText = text;

                if (useRAMDir)
                {
                    dirSearch = _RAMDir;
                }
                else
                {
                    dirSearch = FSDirectory.Open(_FilePath);
                }

                var dt = new DataTable();
                fsSearch = new IndexSearcher(DirectoryReader.Open(dirSearch)); // Register index searcher (file or memory)

                SearchQuery sq = new SearchQuery(_SearchText, fsSearch.IndexReader);

                var isRawset = false;
                var rawfieldname = string.Empty;
                // Both sides are lowercased, so the sort field is matched by FieldName regardless
                // of case.
                orderBy = orderBy.ToLower();
                foreach (SearchField sf in _Config.searchFields)
                {
                    if (sf.bStoreInIndex)
                    {
                        // Only fields stored in the index become columns: ColumnName holds
                        // FieldName and Caption holds IndexName, and the row loop later reads the
                        // document by Caption.
                        dt.Columns.Add(sf.FieldName).Caption = sf.IndexName;
                    }

                    if (sf.FieldName.ToLower() == orderBy)
                    {
                        isRawset = true;
                        if (sf.SearchType == "DATE")
                        {
                            rawfieldname = sf.IndexName;
                        }
                        else
                        {
                            // DATE fields sort on the indexed name itself, while other fields sort
                            // on their "RAW" companion field. If no field matches orderBy,
                            // rawfieldname stays empty and results keep relevance order.
                            rawfieldname = sf.IndexName + "RAW";
                        }
                    }
                }

                var sc = new DataColumn("Score");
                dt.Columns.Add(sc);

                Sort mySort;
                if (isRawset)
                {
                    // SortField's reverse flag is the opposite of ascending, so ascending=true
                    // gives a normal string sort.
                    mySort = new Sort(new SortField(rawfieldname, SortFieldType.STRING, !ascending));
                }
                else
                {
                    mySort = new Sort();
                }

                bool _AllTerms = true;
                Query qry = sq.BuildSearchQuery(_Config, _AllTerms, rawfieldname);
                // Lucene requires a hit count above zero, so an empty index still asks for 1.
                // Asking for MaxDoc returns every hit, which the paging step below needs. Document
                // scores are tracked so the Score column can be filled.
                TopDocs results = fsSearch.Search(qry, null, Math.Max(1, fsSearch.IndexReader.MaxDoc), mySort, true, false);

                logger.Debug("ExactMatchOnly=" + _Config.ExactMatchOnly);
                logger.Debug("ThreePassSearch=" + _Config.ThreePassSearch);

                if (results.TotalHits == 0)
                {

                    // The all-terms query is retried with all-terms off only when neither
                    // exact-only nor three-pass mode is set.
                    if (!_Config.ExactMatchOnly && !_Config.ThreePassSearch)  // If full match fails try no match all
                    {
                        _AllTerms = false;
                        sq = new SearchQuery(_SearchText, fsSearch.IndexReader);
                        qry = sq.BuildSearchQuery(_Config, _AllTerms, rawfieldname);

                        results = fsSearch.Search(qry, null, Math.Max(1, fsSearch.IndexReader.MaxDoc), mySort, true, false);
                        logger.Info(results.TotalHits + " Second query search:" + qry);
                    }

                    // ExactMatch is false whenever the all-terms query found nothing, even when
                    // the retry finds hits.
                    dt.ExtendedProperties["ExactMatch"] = false;
                }
                else
                {
                    logger.Info(results.TotalHits + " Exact query search:" + qry);
                    dt.ExtendedProperties["ExactMatch"] = true;
                }

                if (_Config.ThreePassSearch && !_Config.ExactMatchOnly)
                {

                    Query BQ = qry;
                    // BQ is the same object as qry, so this boost also applies to the query later
                    // used for highlighting.
                    BQ.Boost = 100;
                    var BQ1 = sq.BuildSearchQuery(_Config, false,true,false,rawfieldname);
                    BQ1.Boost = 10;
                    var BQ2 = sq.BuildSearchQuery(_Config, false,false, true,rawfieldname);
                    // The three queries are SHOULD clauses, so a document matching any of them is
                    // a hit. Under relevance order, the 100 and 10 boosts rank matches of the
                    // earlier forms above matches of the third.
                    var BQ3 = new BooleanQuery();
                    BQ3.Add(BQ, Occur.SHOULD);
                    BQ3.Add(BQ1, Occur.SHOULD);
                    BQ3.Add(BQ2, Occur.SHOULD);
                    results = fsSearch.Search(BQ3, null, Math.Max(1, fsSearch.IndexReader.MaxDoc), mySort, true, false);
                    logger.Info(results.TotalHits + " Three pass search:" + BQ3);
                    dt.ExtendedProperties["ExactMatch"] = false;
                }

                StandardAnalyzer _StdAnalyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);

                IFormatter formatter = new SimpleHTMLFormatter(@"<span class='match'>", @"</span>");

                dt.ExtendedProperties["Total"] = results.TotalHits;
                int length = results.TotalHits;
                // pageNumber is 1-based. For example, 25 hits with 10 per page: page 2 gives start
                // 10 and end 20, while page 3 gives start 20 and end min(30, 25) = 25. A page
                // starting past the last hit returns only the column headers and the Total
                // property.
                int start = (pageNumber - 1) * recordsPerPage;
                int end = start + recordsPerPage;

                if (start < length)
                {
                    end = Math.Min(end, length);
                    StandardAnalyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
                    Hashtable highlighters = new Hashtable();
                    string highlightFields = string.Empty;
                    string datefields = string.Empty;

                    foreach (SearchField sf in _Config.searchFields)
                    {
                        // Whether a field gets a highlighter depends only on the top-ranked hit
                        // having that field's RAW variant.
                        Document d = fsSearch.Doc(results.ScoreDocs[0].Doc);
                        if (sf.Highlight && d.GetField(sf.IndexName + "RAW") != null)
                        {
                            Highlighter h = GetHighlighter(qry, formatter, sf.IndexName + "RAW", 200);
                            highlighters.Add(sf.IndexName + "RAW", h);
                            // Names are joined with a leading "~", for example
                            // "~TitleRAW~BodyRAW", for the whole-name lookups in the row loop.
                            highlightFields += "~" + sf.IndexName + "RAW";
                        }
                        if (sf.SearchType == "DATE")
                        {
                            datefields += "~" + sf.IndexName + "RAW";
                        }
                    }

                    for (int i = start; i < end; i++)
                    {
                        Document doc = fsSearch.Doc(results.ScoreDocs[i].Doc);

                        DataRow dr = dt.NewRow();

                        foreach (DataColumn dc in dt.Columns)
                        {
                            // Whole names are matched in the "~"-joined list, so a field name
                            // contained in another field's name does not match.
                            bool isAdate = (datefields + "~").IndexOf("~" + dc.Caption + "RAW~") >= 0;
                            string fieldValue = string.Empty;

                            if (doc.GetField(dc.Caption + "RAW") != null && (highlightFields + "~").IndexOf("~" + dc.Caption + "RAW~") >= 0) // Check for fields that are to be highlighted
                            {

                                string theval = doc.Get(dc.Caption + "RAW");

                                // The token stream is rebuilt from the stored RAW text so
                                // highlight offsets line up with theval.
                                TokenStream ts = analyzer.GetTokenStream(dc.Caption, new StringReader(theval));
                                // Returns at most one best fragment, with pieces joined by "...";
                                // an empty string means no query term scored in this text.
                                string frag = ((Highlighter)highlighters[dc.Caption + "RAW"]).GetBestFragments(ts, theval, 1, "...");
                                if (frag != "")
                                {
                                    fieldValue = frag;
                                }
                                else
                                {
                                    // The fuzzy search can match a record without the highlighter highlighting anything.
                                    // In that case the result does not contain any of the original search text,
                                    // so the search words are highlighted manually here.

                                    foreach (string word in sq.SearchWords)
                                    {
                                        theval = StringUtils.WrapString(theval, word, "<span class='match'>", "</span>");
                                    }

                                    fieldValue = theval;
                                   
                                }
                                
                            }
                            else if (doc.GetField(dc.Caption + "RAW") != null) // Check for null fields - if raw field exists then search display should read from raw field
                            {
                                fieldValue = doc.Get(dc.Caption + "RAW");
                            }
                            else // Neither of the previous, so take value of non-raw non-highlightable field.
                            {
                                // Fields with no RAW variant are read under their index name, and
                                // Get may give null here, which is stored as-is.
                                fieldValue = doc.Get(dc.Caption);
                            }

                            if (isAdate)
                            {
                                fieldValue = FormatDate(fieldValue);
                            }

                            dr[dc.ColumnName] = fieldValue;

                        }

                        // Lucene's float score is scaled by 100 and stored as text; for example,
                        // 0.42 becomes "42".
                        dr[sc.ColumnName] = Convert.ToString(results.ScoreDocs[i].Score * 100);
                        dt.Rows.Add(dr);
                    }
                }
                return dt;

            }
            catch (Exception ex)
            {
                logger.Fatal("Lucene Search fatal:" + ex);
                throw;
            }
            finally
            {
                // Releases the reader and whichever directory this call opened or chose, on both
                // success and failure.
                fsSearch?.IndexReader.Dispose();
                dirSearch?.Dispose();
            }
                
        }

        /// <summary>
        /// Reads the first eight characters as yyyyMMdd and returns day/month/year; for example,
        /// "ABCDEFGH" becomes "GH/EF/ABCD". Anything after the eighth character is dropped, and
        /// shorter input gives an empty string.
        /// </summary>
        private string FormatDate(string dateValue)
        {
            string result = string.Empty;
            if (dateValue.Length >= 8)
            {
                string year = dateValue.Substring(0, 4);
                string month = dateValue.Substring(4, 2);
                string day = dateValue.Substring(6, 2);
                result = string.Format("{0}/{1}/{2}", day, month, year);
            }

            return result;
        }

        private static Highlighter GetHighlighter(Query query, IFormatter formatter, string field, int fragmentSize)
        {

            BooleanQuery myQuery = new BooleanQuery();

            QueryScorer scorer;
            // Collects the weighted terms of the query that apply to this one field.
            WeightedTerm[] qterms = QueryTermExtractor.GetTerms(query, true, field);

            if (qterms.Length > 0)
            {

                // Following loop reconstructs BOOLEAN OR query from query terms
                // The query created by SearchQuery.vb containing matching of names from the variants of those names
                // Highlighter can't use this query - the first member of the boolean list being a 'MUST' occur clause,
                // but other members being 'SHOULD' clauses. Highlighter requires all the boolean clauses to be same type.

                foreach (var sTerm in qterms)
                {
                    TermQuery copyTQ = new TermQuery(new Term(field, sTerm.Term));
                    myQuery.Add(copyTQ, Occur.SHOULD);
                }

                // The rebuilt OR query holds only this field's terms, so the scorer weighs just
                // the text being highlighted.
                scorer = new QueryScorer(myQuery);
            }
            else
            {
                // With no terms for this field, the original query is used as-is.
                scorer = new QueryScorer(query);
            }

            var highlighter = new Highlighter(formatter, scorer);
            // SimpleFragmenter cuts text into pieces of about fragmentSize characters; the paged
            // search uses 200.
            var fragmenter = new SimpleFragmenter(fragmentSize);
            highlighter.TextFragmenter = fragmenter;

            return highlighter;
        }

        #endregion

        /// <summary>
        /// Console diagnostic: runs an all-terms query for the last paged search text against the
        /// on-disk index and prints every hit with the elapsed time.
        /// </summary>
        public void Search()
        {
            DateTime timer = System.DateTime.Now;

            // Setup Lucene search framework
            var searcher = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(_FilePath)));
            SearchQuery sq = new SearchQuery(_SearchText, searcher.IndexReader);

            // Execute search for detailed results
            var dt = new DataTable();
            foreach (SearchField sf in _Config.searchFields)
            {
                if (sf.bStoreInIndex)
                {
                    dt.Columns.Add(sf.FieldName).Caption = sf.IndexName;
                }
            }

            // Sorts by the index name of the first stored column, so at least one field must be
            // stored in the index.
            var sortOrder = new Sort(new SortField(dt.Columns[0].Caption, SortFieldType.STRING));
            // An empty rawfieldname is passed because no sort field is chosen here.
            var results = searcher.Search(sq.BuildSearchQuery(_Config, true, ""), Math.Max(1, searcher.IndexReader.MaxDoc), sortOrder);

            // Record results
            Console.WriteLine("Hits = " + results.TotalHits.ToString());
            Console.WriteLine();
            int count = 0;

            for (int i = 0; i < results.TotalHits; i++)
            {
                Document doc = searcher.Doc(results.ScoreDocs[i].Doc);
                string items = string.Empty;
                foreach (DataColumn dc in dt.Columns)
                {
                    // Each value is followed by a comma, and the trailing comma is trimmed on the
                    // next line, giving one CSV-style line per hit.
                    items += doc.Get(dc.Caption) + ",";
                }
                items = items.TrimEnd(',');
                Console.WriteLine(items);
                count++;
            }

            Console.WriteLine(count);

            TimeSpan span = (System.DateTime.Now - timer);
            // Seconds and Milliseconds are the components of the TimeSpan, not totals.
            Console.WriteLine("Seconds {0}", span.Seconds);
            Console.WriteLine("Milliseconds {0}", span.Milliseconds);

        }
    }
}
