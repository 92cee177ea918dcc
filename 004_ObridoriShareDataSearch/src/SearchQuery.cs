/*
 * Turns a caret-delimited condition string into a Lucene BooleanQuery. The constructor only stores
 * the string. BuildSearchQuery first calls CreateWhereClause, which puts equality filters and
 * range bounds into two Hashtables and returns only the ILIKE text as free text. That text loses
 * whatever each field's RegExp matches, is cleaned of stop words and extra spacing, and is
 * re-tokenised by StandardAnalyzer; the resulting words become term, wildcard or fuzzy clauses on
 * FULLTEXT fields. Filters, ranges and regex-captured values become per-field clauses, joined as
 * MUST or SHOULD according to the match flags and the config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using log4net;

using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Util;
using Lucene.Net.Util.Automaton;
using Lucene.Net.Index;
using Lucene.Net.Search;

using Obridor.Shared.Config;
using Obridor.Shared.Core;

namespace Obridor.iShareData.Search
{
    /// <summary>
    /// One instance wraps one search string; each BuildSearchQuery call parses it again from
    /// scratch.
    /// </summary>
    public class SearchQuery
    {
        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");  //init log4net
        /// <summary>
        /// Holds the words from the last BuildSearchQuery call; it starts empty so SearchWords is
        /// never null before a build.
        /// </summary>
        private                   string[] _searchWords = new string[0];    // split words from query string
        /// <summary>
        /// Both fields get the same constructor argument: _sSearchText is what gets parsed,
        /// _origSearchText is used only in the final log line.
        /// </summary>
        private readonly          string _origSearchText;
        private readonly          string _sSearchText;
        /// <summary>
        /// Maps a field name, spelled exactly as in the search string, to its lowercased equality
        /// value. BuildSearchQuery looks entries up by SearchField.FieldName, and Hashtable keys
        /// are case-sensitive, so the spelling must match.
        /// </summary>
        private                   System.Collections.Hashtable _htFilterFields = new System.Collections.Hashtable();
        /// <summary>
        /// Maps a field name to "low~high" bounds, either side possibly empty for an open end, e.g.
        /// "20120430~" for &gt;=2012-4-30.
        /// </summary>
        private                   System.Collections.Hashtable _htRangeFields = new System.Collections.Hashtable();
        /// <summary>
        /// Read by CreateWhereClause to recognise DATE fields, so it must be assigned before the
        /// where clause is parsed.
        /// </summary>
        private                   SearchConfig _config;
        /// <summary>
        /// Only GetWildcardTerms reads this, to enumerate indexed terms.
        /// </summary>
        private readonly          IndexReader _indexReader;

        public string[] SearchWords
        {
            get { return _searchWords; }
            private set { _searchWords = value; }
        }

        public SearchQuery(string sSearchText, IndexReader indexReader)
        {
            _origSearchText = sSearchText;
            _sSearchText = sSearchText;
            _indexReader = indexReader;
        }

        /// <summary>
        /// sSearch comes from here for this entry point
        /// </summary>
        public Query BuildSearchQuery(SearchConfig config, bool exactMatch, string sortCol)
        {
            // Passes false for wildcard and fuzzy, so non-exact FULLTEXT words use the
            // length-threshold choice between fuzzy and prefix matching.
            return BuildSearchQuery(config, exactMatch, false, false, sortCol);
        }

        /// <summary>
        /// sSearch comes from here for this entry point
        /// </summary>
        public Query BuildSearchQuery(SearchConfig config, bool exactMatch, bool wildCardMatch, bool fuzzyMatch, string sortCol)
        {
            // queryFields collects one field's filter, range and exact-value clauses and is
            // replaced once attached; queryFilters is the query returned; queryWords gathers
            // FULLTEXT word clauses, across all fields unless exactMatch is set.
            BooleanQuery queryFields = new BooleanQuery();
            BooleanQuery queryFilters = new BooleanQuery();
            BooleanQuery queryWords = new BooleanQuery();
            Query searchQuery = null;

            // THE stop words are not inly english. 
            List<string> stopWords = new List<string>(StopAnalyzer.ENGLISH_STOP_WORDS_SET);

            string strWhereClauses = _sSearchText;
            // Must come before CreateWhereClause, which reads _config.searchFields to detect DATE
            // fields.
            _config = config;

            //removing field names from search string and building Hashtable with field names with search values

            strWhereClauses = CreateWhereClause(_sSearchText);

            // Each field's RegExp pulls its matches out of the free text before tokenising, so
            // those values become exact terms on that field rather than general words. Replace
            // removes every occurrence of a match, and matches are appended to field.SearchValues
            // on the config object, which nothing in this class clears.
            foreach (SearchField field in config.searchFields)
            {
                //remove porterised contents
                if (field.RegExp != "")
                {
                    var re = new Regex(field.RegExp, RegexOptions.IgnoreCase);
                    var matches = re.Matches(strWhereClauses);
                    string sWhereClauseRemove = strWhereClauses;
                    foreach (Match match in matches)
                    {
                        sWhereClauseRemove = sWhereClauseRemove.Replace(match.Value, "");
                        field.SearchValues.Add(match.Value);
                    }
                    if (matches.Count > 0)
                    {
                        strWhereClauses = sWhereClauseRemove;
                    }
                }
            }

            // Order matters: the first pass only catches stop words bounded by spaces, spacing is
            // then collapsed, and the analyzer pass lowercases, drops punctuation and stop words,
            // and rejoins tokens with single spaces.
            strWhereClauses = RemoveStopWords(strWhereClauses);
            strWhereClauses = EqualiseSpacing(strWhereClauses);
            strWhereClauses = ApplyPorterStem(strWhereClauses);

            string[] searchWords = null;

            // Splitting an empty string yields one empty word, which is why the word loops below
            // skip zero-length words.
            searchWords = strWhereClauses.Split(' ');
            this.SearchWords = searchWords;

            foreach (SearchField field in config.searchFields)
            {
                // filterIsMust marks that the field carries a required condition; useCloseMatch
                // forces the field's clauses to MUST even when exactMatch is off.
                bool filterIsMust = false;
                bool useCloseMatch = false;

                // Add filters to the query as MUST 
                if (_htFilterFields[field.FieldName] != null)
                {
                    // Need to modify filters so they can contain space and float type for DA-25111
                    // e.g. if it is filter then it should work as float
                    string[] arrSearchWords = null;

                    // FILTERMATCH keeps the whole value as one term, so it may contain spaces or
                    // decimals; other types split on spaces and require each word. E.g. "new york"
                    // is the single term "new york" for FILTERMATCH, or the two MUST terms "new"
                    // and "york" otherwise.
                    if (field.SearchType == "FILTERMATCH")
                    {
                        arrSearchWords = new string[] { _htFilterFields[field.FieldName].ToString() };
                    }
                    else
                    {
                        arrSearchWords = _htFilterFields[field.FieldName].ToString().Split(' ');
                    }

                    foreach (string strWord in arrSearchWords)
                    {
                        // NOTE : make sure the search word is not stoped by STOP_WORDS in lucene namespace, like "AT"
                        var isNotStop = stopWords.FirstOrDefault(x => x.Equals(strWord, StringComparison.OrdinalIgnoreCase));

                        // isNotStop holds the matching stop word, so an empty result means the
                        // word is not a stop word and may be used.
                        if (string.IsNullOrEmpty(isNotStop))
                        {
                            logger.Debug("Filter field word : " + field.FieldName + " = " + strWord);

                            if (!string.IsNullOrEmpty(strWord))
                            {
                                // Words of other search types that fail the alphanumeric check are
                                // dropped without notice; values are already lowercased by
                                // CreateWhereClause.
                                if (StringUtils.IsValidAlphaNumeric(strWord) || field.SearchType == "FILTERMATCH")
                                {
                                    queryFields.Add(new TermQuery(new Term(field.IndexName, strWord)), Occur.MUST);
                                }
                            }
                        }
                    }

                    // Both flags are set even if every word was dropped; with no clauses the field
                    // adds nothing below.
                    filterIsMust = true;
                    useCloseMatch = true;
                }
                // Add the date columns
                if (_htRangeFields[field.FieldName] != null)
                {
                    // we have to construct a range query for the dates 
                    string lowerBound = _htRangeFields[field.FieldName].ToString().Split('~')[0];
                    // Relies on the stored "low~high" form. Bounds compare as strings in term
                    // order, which is why dates are stored as zero-padded yyyyMMdd: "20110319"
                    // sorts before "20120210".
                    string upperBound = _htRangeFields[field.FieldName].ToString().Split('~')[1];
                    TermRangeQuery rangeQuery;
                    // Both ends are inclusive, and an empty side is passed as null, meaning
                    // unbounded.
                    if (lowerBound == string.Empty)
                    {
                        // Null lower bound (not provided) 
                        rangeQuery = TermRangeQuery.NewStringRange(field.IndexName, null, upperBound, true, true);
                        queryFields.Add(rangeQuery, Occur.MUST);
                    }
                    else if (upperBound == string.Empty)
                    {
                        // Null high bound (not provided) 
                        rangeQuery = TermRangeQuery.NewStringRange(field.IndexName, lowerBound, null, true, true);
                        queryFields.Add(rangeQuery, Occur.MUST);
                    }
                    else
                    {
                        // Both were provided 
                        rangeQuery = TermRangeQuery.NewStringRange(field.IndexName, lowerBound, upperBound, true, true);
                        queryFields.Add(rangeQuery, Occur.MUST);
                    }

                    // The boost sits on this field's BooleanQuery, which is replaced once
                    // attached, so it affects this field only.
                    queryFields.Boost = 5;
                    filterIsMust = true;
                    useCloseMatch = true;
                }
                else if (field.SearchType == "FULLTEXT")
                {
                    // Reached only when the field has no range entry; a field with an equality
                    // filter can still get word clauses here.
                    foreach (string word in searchWords)
                    {
                        if (word.Length > 0)
                        {
                            // exactMatch takes precedence over wildCardMatch, which takes
                            // precedence over fuzzyMatch.
                            if (exactMatch)
                            {
                                queryWords.Add(new TermQuery(new Term(field.IndexName, word)), Occur.MUST);
                            }
                            else if (wildCardMatch)
                            {
                                queryWords.Add(new WildcardQuery(new Term(field.IndexName, word + "*")), Occur.SHOULD);
                            }
                            else if (fuzzyMatch)
                            {
                                // The term text is the word with a literal "~" appended, and
                                // SingleToEdits turns the configured FuzzyDistance into an edit
                                // count for a term of length word.Length + 1.
                                queryWords.Add(new FuzzyQuery(new Term(field.IndexName, word + "~"), FuzzyQuery.SingleToEdits(App.Config.Search.FuzzyDistance, word.Length + 1)), Occur.SHOULD);
                            }
                            else
                            {
                                // use FULL TEXT wildcard matches

                                if (word.Length >= App.Config.Search.WildcardFuzzyThreshold) //e.g. fuzzy for word NORWAY not NORW
                                {
                                    // With a threshold of 5, "norway" (6 letters) gets a fuzzy
                                    // clause while "nort" (4) gets the prefix wildcard "nort*";
                                    // words are lowercase here because the analyzer pass
                                    // lowercased them.
                                    queryWords.Add(new FuzzyQuery(new Term(field.IndexName, word + "~"), FuzzyQuery.SingleToEdits(App.Config.Search.FuzzyDistance, word.Length + 1)), Occur.SHOULD);
                                }
                                else //e.g. wildcard for word NORT
                                {
                                    queryWords.Add(new WildcardQuery(new Term(field.IndexName, word + "*")), Occur.SHOULD);
                                }
                            }
                        }
                    }

                    if (exactMatch)
                    {
                        //if there are no terms, the query will not be added
                        if (queryWords.GetClauses().GetLength(0) > 0)
                        {
                            // In exact mode each FULLTEXT field's words form their own required
                            // group and queryWords is renewed, so every word must match within one
                            // field; otherwise words from all fields pile up for the single group
                            // after the loop.
                            queryFilters.Add(queryWords, Occur.MUST);
                            queryWords = new BooleanQuery();//need to reset to null after each field to avoid adding all words to each field query
                        }
                    }
                }
                else if (field.SearchType == "EXACTMATCH")
                {
                    // SearchValues come from the field's RegExp matches, including any left on the
                    // same config by earlier builds.
                    foreach (string value in field.SearchValues)
                    {
                        searchQuery = new TermQuery(new Term(field.IndexName, value));
                        if (exactMatch)
                        {
                            queryFields.Add(searchQuery, Occur.MUST);
                            filterIsMust = true;
                        }
                        else
                        {
                            queryFields.Add(searchQuery, Occur.SHOULD);
                        }
                    }
                }

                // Only fields that produced clauses are attached, and the attached query is then
                // replaced, so one field's clauses never reach the next.
                if (queryFields.GetClauses().GetLength(0) > 0)
                {
                    // Boost the sort column heavily to make sure it is considered first when sorting
                    if (field.IndexName == sortCol)
                    {
                        queryFields.Boost = 5;
                    }

                    // Ensure that all these terms must match to the one field 
                    if (exactMatch & filterIsMust)
                    {
                        queryFilters.Add(queryFields, Occur.MUST);
                    }
                    else if (useCloseMatch)
                    {
                        queryFilters.Add(queryFields, Occur.MUST);
                    }
                    else
                    {
                        queryFilters.Add(queryFields, Occur.SHOULD);
                    }

                    queryFields = new BooleanQuery();//need to reset to null after each field to avoid adding all words to each field query
                }
            }   //end of foreach

            // In exact mode queryWords is empty by now, because it is renewed after every field
            // that used it, so this branch only runs in non-exact mode; AllMatch then decides
            // whether the combined word group is required.
            if (queryWords.GetClauses().GetLength(0) > 0)
            {
                if (config.AllMatch)
                {
                    queryFilters.Add(queryWords, Occur.MUST);
                }
                else
                {
                    queryFilters.Add(queryWords, Occur.SHOULD);
                }
            }
            // There are no tokens in the user search that correspond to SearchFields
            else if (config.searchFields.Count > 0)
            {
                // With no word clauses, a constant-score requirement on is_indexed:1 is added, but
                // only if some field clause exists, so a filter-only query matches only documents
                // carrying that term. If nothing was built, the returned BooleanQuery has no
                // clauses.
                Filter filter = new QueryWrapperFilter(new TermQuery(new Term("is_indexed", "1")));
                logger.Info("No of whole query clauses : " + queryFilters.GetClauses().Length);

                if (queryFilters.GetClauses().Length != 0)
                {
                    ConstantScoreQuery constantQuery = new ConstantScoreQuery(filter);
                    queryFilters.Add(constantQuery, Occur.MUST);
                }
            }
            logger.Info("Original search: " + _origSearchText + " translates to " + queryFilters.ToString());
            return queryFilters;
        }


        /// <summary>
        /// Case-sensitive, and removes only stop words with a space on both sides, so a first or
        /// last word survives. Adjacent repeats are not all caught: "x of of y" becomes "x of y",
        /// because Replace resumes after each match. ApplyPorterStem drops stop words again.
        /// </summary>
        private string RemoveStopWords(string sInputText)
        {
            foreach (string word in StandardAnalyzer.STOP_WORDS_SET)
            {
                sInputText = sInputText.Replace(" " + word + " ", " ");
            }


            return sInputText;
        }

        /// <summary>
        /// Turns every run of whitespace, including tabs and newlines, into one space; leading or
        /// trailing spaces remain for the analyzer to discard.
        /// </summary>
        private string EqualiseSpacing(string sInputText)
        {
            Regex re = new Regex(@"\s+");
            sInputText = re.Replace(sInputText, " ");

            return sInputText;
        }

        /// <summary>
        /// Expands a prefix into the field's indexed terms: the word plus "*" is compiled into an
        /// automaton and run over the field's merged Terms. Returns null when the input is empty,
        /// the field has no terms, or nothing matches; each found term is also written to the
        /// console.
        /// </summary>
        private Term[] GetWildcardTerms(string sInputText, string sFieldName)
        {
            ArrayList termsList = null;
            if (sInputText.Length > 0)
            {
                Term term = new Term(sFieldName, sInputText + "*");
                Terms fieldTerms = MultiFields.GetTerms(_indexReader, sFieldName);
                TermsEnum ft = fieldTerms == null ? null : new CompiledAutomaton(WildcardQuery.ToAutomaton(term)).GetTermsEnum(fieldTerms);
                // Next() is called once to test for any match, so the do-while records that first
                // term before advancing again.
                if (ft != null && ft.Next() != null)
                {
                    // we have found the associated terms
                    termsList = new ArrayList();
                    do
                    {
                        termsList.Add(new Term(sFieldName, ft.Term.Utf8ToString()));
                        Console.WriteLine("Field: " + sFieldName + " Value = " + ft.Term.Utf8ToString());
                    } while (ft.Next() != null);
                }
            }

            if (termsList != null)
            {
                return (Term[])termsList.ToArray(typeof(Term));
            }

            return null;
        }

        /// <summary>
        /// Runs the text through StandardAnalyzer and rejoins its tokens with single spaces, so the
        /// output is lowercased and free of punctuation and the analyzer's stop words. E.g. "Oslo,
        /// Norway" becomes "oslo norway"; empty input gives an empty string.
        /// </summary>
        private string ApplyPorterStem(string sInputText)
        {
            string strOutputText = string.Empty;
            StandardAnalyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            // The field name passed here does not change how StandardAnalyzer tokenises.
            TokenStream tokenStream = analyzer.GetTokenStream("colname", new StringReader(sInputText));
            ICharTermAttribute token = tokenStream.AddAttribute<ICharTermAttribute>();

            // The TokenStream contract requires Reset before the first IncrementToken, and End
            // before Dispose.
            tokenStream.Reset();
            while (tokenStream.IncrementToken())
            {
                strOutputText += token.ToString() + " ";
            }
            tokenStream.End();
            tokenStream.Dispose();
            strOutputText = strOutputText.TrimEnd(' '); // remove trailing space

            return strOutputText;
        }

        /// <summary>
        /// Parses conditions of the form field^operator value, separated by ^,^. Equality goes to
        /// _htFilterFields; BETWEEN, &gt;= and &lt;= go to _htRangeFields; ILIKE values become the
        /// returned free text. Any other operator, and text with no caret, is ignored.
        /// </summary>
        private string CreateWhereClause(string sFilter)
        {
            string strWhereClauses = string.Empty;

            logger.Debug("Creating Lucene WHERE clause with filter : " + sFilter);

            // Both tables are rebuilt on every call so conditions from an earlier parse do not
            // carry over.
            _htFilterFields = new Hashtable();
            _htRangeFields = new Hashtable();

            // we need this for ease we replace "^,^" as '&' to separate two filters
            string[] filters = sFilter.Replace("^,^", "&").Trim('^').Split('&');

            // E.g. "^name^ILIKE '%oslo%'^,^country^= 'no'^" becomes "name^ILIKE '%oslo%'&country^=
            // 'no'" and then two conditions; a literal & inside a value would split it as well.
            foreach (string sFilterCondition in filters)
            {
                string[] strActualConditions = sFilterCondition.Split('^');

                // Conditions that do not split into exactly a field and an expression are skipped.
                if (strActualConditions.Length == 2)
                {
                    // Check if we have a 'contains' search, like "feature_code LIKE '%oo%'"
                    if (strActualConditions[1].Trim().ToUpper().StartsWith("ILIKE"))
                    {
                        // Drops the ILIKE keyword, % signs and quotes, and lowercases: "ILIKE
                        // '%Oslo%'" adds "oslo ". The field name is not kept, so this text is
                        // searched as general words.
                        strWhereClauses += strActualConditions[1].Trim().Substring(5).Trim().Replace("%", "").Replace("'", "").ToLower() + " ";
                    }
                    else if (strActualConditions[1].Trim().ToUpper().StartsWith("="))
                    {
                        //this allow strActualConditions[1] contains "'" with '\'' so need to keep the '\' adding below line
                        string strVal = strActualConditions[1].Substring(1).Trim().TrimStart('\'').TrimEnd('\'').ToLower();
                        // "= 'No'" stores "no", and escaped quotes \' become plain quotes.
                        // Hashtable.Add throws ArgumentException if the same field name appears
                        // twice.
                        _htFilterFields.Add(strActualConditions[0], strVal.Replace("\\'", "'"));
                    }
                    else if (strActualConditions[1].Trim().ToUpper().StartsWith("BETWEEN"))
                    {


                        // Dates are converted into number for easy comparison

                        strActualConditions[1] = strActualConditions[1].Substring(1).Trim().Replace("'", "").ToLower().Replace(" and ", "~");
                        // With no leading space, Substring(1) above and Substring(7) here drop the
                        // first eight characters, "between ": "BETWEEN '2012-2-10' and
                        // '2011-3-19'" becomes "etween 2012-2-10~2011-3-19", giving low
                        // "2012-2-10" and high "2011-3-19".
                        string strLChar = strActualConditions[1].Substring(7).Split('~')[0];
                        string strUChar = strActualConditions[1].Split('~')[1];

                        bool isDateRange = false;

                        // DATE is detected by a case-insensitive name comparison, unlike the
                        // case-sensitive table lookups in BuildSearchQuery.
                        foreach (SearchField field in _config.searchFields)
                        {
                            if (field.FieldName.ToLower() == strActualConditions[0].ToLower() && field.SearchType == "DATE")
                            {
                                // need to build the date string
                                isDateRange = true;
                                break;
                            }
                        }

                        if (isDateRange)
                        {
                            // went to allow users to do search like "0000-00-00 BETWEEN 2012-2-10 and 2011-3-19"
                            // so need to check if the strLChar and strUChar are bigger than the others
                            DateTime lowTime = DateTime.Parse(strLChar);
                            // DateTime.Parse follows the current culture and throws
                            // FormatException on an unparsable bound. Reversed dates are swapped,
                            // so the example above stores "20110319~20120210".
                            DateTime upTime = DateTime.Parse(strUChar);
                            if (lowTime > upTime)
                            {
                                DateTime tempTime = lowTime;
                                lowTime = upTime;
                                upTime = tempTime;
                            }

                            // Zero-padded yyyyMMdd keeps string order the same as date order for
                            // four-digit years.
                            strLChar = lowTime.Year.ToString();
                            strLChar += lowTime.Month.ToString().Length < 2 ? "0" + lowTime.Month.ToString() : lowTime.Month.ToString();
                            strLChar += lowTime.Day.ToString().Length < 2 ? "0" + lowTime.Day.ToString() : lowTime.Day.ToString();

                            strUChar = upTime.Year.ToString();
                            strUChar += upTime.Month.ToString().Length < 2 ? "0" + upTime.Month.ToString() : upTime.Month.ToString();
                            strUChar += upTime.Day.ToString().Length < 2 ? "0" + upTime.Day.ToString() : upTime.Day.ToString();

                        }
                        else
                        {
                            // Numbers need to be converted to integers and reordered to do this
                            if (MathUtils.IsNumeric(strLChar) && MathUtils.IsNumeric(strUChar))
                            {
                                // Numeric bounds are reordered by value, e.g. "50~10" becomes
                                // "10~50"; other non-date bounds stay in the order given.
                                long lowNum = Convert.ToInt64(strLChar);
                                long upNum = Convert.ToInt64(strUChar);

                                strLChar = Convert.ToString(Math.Min(lowNum, upNum));
                                strUChar = Convert.ToString(Math.Max(lowNum, upNum));
                            }

                        }

                        // This table is shared with >= and <=, so a field can carry only one range
                        // condition; a second one on the same field makes Add throw.
                        _htRangeFields.Add(strActualConditions[0], strLChar + "~" + strUChar);
                    }
                    else if (strActualConditions[1].Trim().ToUpper().StartsWith(">=") || strActualConditions[1].Trim().ToUpper().StartsWith("<="))
                    {
                        // dates need some special work to get the syntax right : eg ">=2012-4-30"
                        bool isDateRange = false;
                        String dateVal;
                        foreach (SearchField field in _config.searchFields)
                        {
                            if (field.FieldName.ToLower() == strActualConditions[0].ToLower()
                                && field.SearchType == "DATE")
                            {
                                isDateRange = true;
                                break;
                            }
                        }

                        if (isDateRange)
                        {
                            // work out the date format

                            Regex re = new Regex(@"[\d]{2,4}[-/][\d]{1,2}[-/][\d]{1,2}");
                            // The first date-like run, e.g. "2012-4-30" or "2012/04/30", is taken;
                            // if none is found Value is empty and DateTime.Parse throws.
                            dateVal = re.Match(strActualConditions[1]).Value;

                            DateTime dt = DateTime.Parse(dateVal);

                            dateVal = dt.Year.ToString();
                            dateVal += dt.Month.ToString().Length < 2 ? "0" + dt.Month.ToString() : dt.Month.ToString();
                            dateVal += dt.Day.ToString().Length < 2 ? "0" + dt.Day.ToString() : dt.Day.ToString();
                        }
                        else
                        {
                            // Non-date values keep everything after the first '=', e.g. ">= 100"
                            // gives "100", with no lowercasing or reordering.
                            dateVal = strActualConditions[1].Substring(strActualConditions[1].IndexOf('=', 0) + 1).Trim();
                        }

                        // ">=" leaves the upper side empty and "<=" the lower, e.g. ">=2012-4-30"
                        // stores "20120430~".
                        if (strActualConditions[1].Trim().ToUpper().StartsWith(">="))
                        {
                            _htRangeFields.Add(strActualConditions[0], dateVal + "~");
                        }
                        else
                        {
                            _htRangeFields.Add(strActualConditions[0], "~" + dateVal);
                        }
                    }
                }
            }
            // Holds only the ILIKE text, each part followed by a space; empty when there is no
            // ILIKE condition.
            return strWhereClauses;
        }
    }
}
