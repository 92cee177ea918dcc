/*
 * Turns a free-text location search into SQL against the ishare location lookup and returns the
 * matches with <b> highlighting in their display names. QueryLocation first calls
 * ManipulateSearch, which fills instance fields with number tokens, word tokens and a parsed
 * postcode. The find-string builders, the highlighter and the post-processing all read those
 * fields, so they reflect the string parsed last. For the "Location" type, QueryLocationSmart
 * tries token combinations from most to least specific over up to three levels and keeps the first
 * query that returns rows. Other types run a count query and a page query built from
 * GetFormatString templates. Unhandled exceptions yield a one-row FATAL table.
 */
using System;
using System.Data;

using Npgsql;

using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using log4net;

namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Summary description for LocationSearch.
    /// </summary>
    public class LocationSearch
    {
        #region Logger

        /// <summary>
        /// logger for this class
        /// </summary>
        private static readonly ILog logger = log4net.LogManager.GetLogger("iShareDataLib");

        #endregion

        /// <summary>
        /// Connection through which every count and result query in this class is run, via
        /// Retrieve.
        /// </summary>
        ObridorPGDBConnection _conn;
        /// <summary>
        /// Postcode parser; ManipulateSearch reads its sParsedPostcode after a successful
        /// ParsePostcode call.
        /// </summary>
        AddressUtils _adrutil;
        /// <summary>
        /// Grows the token arrays one value at a time in ManipulateSearch, starting from null.
        /// </summary>
        ArrayUtils _arrutil;

        /// <summary>
        /// Postcode as parsed from the last search string, or empty. The find builders strip its
        /// spaces, while PostSearchManipulate bolds it in the form held here.
        /// </summary>
        string _sPostcode = string.Empty;
        /// <summary>
        /// Set by ManipulateSearch when a postcode was parsed; it steers which smart-search
        /// attempts run.
        /// </summary>
        bool _bPostcode = false;

        /// <summary>
        /// Word tokens (first character not a digit) from the last search, in input order, or null
        /// when there are none. _saWords1 and _saWords2 receive the same values at the same
        /// indexes, so an index valid in one is valid in the others.
        /// </summary>
        string[] _saWords;
        string[] _saWords1;         // just copy of _saWords
        /// <summary>
        /// Read in place of _saWords when a builder's bUseOriginal flag is true, and used as the
        /// second form tried by PSMHighlightWords.
        /// </summary>
        string[] _saWords2;
        bool _bWords = false;

        /// <summary>
        /// Tokens whose first character is a digit, such as 12 or 12a, or null when there are none.
        /// _bNumbers records whether it is non-null.
        /// </summary>
        string[] _saNumbers;
        bool _bNumbers = false;

        /// <summary>
        /// Level switches for QueryLocationSmart; the constructor overwrites them from
        /// configuration.
        /// </summary>
        bool _bUseSearchType1 = true;
        bool _bUseSearchType2 = true;
        bool _bUseSearchType3 = true;

        /// <summary>
        /// Values of iType in QueryLocationSmartAttempt. Each picks a find-string builder and the
        /// matching GetFormatString template: Location, Metaphone or AllMetaphone.
        /// </summary>
        const int SEARCH_TS_STANDARD = 0;
        const int SEARCH_TS_METAPHONE = 1;
        const int SEARCH_ALL_METAPHONE = 2;

        #region Helper Methods

        /// <summary>
        /// Returns a string.Format template for the search type. With bTotals it is a single-value
        /// count query taking {0} find text and {1} data type; otherwise it is a page query that
        /// also takes {2} limit and {3} offset. An unknown type is logged and gives an empty
        /// string, and so does Parent for totals; callers treat an empty template as no query.
        /// </summary>
        private string GetFormatString(string sSearchType, bool bTotals)
        {
            string sFormat = string.Empty;
            if (bTotals) //Return total formatter
            {
                sFormat = "SELECT ";
                switch (sSearchType)
                {
                    case "Location":
                        // The find text goes inside quotes here, so callers pass plain tokens such
                        // as 12&high&street.
                        sFormat += "ishare.ls_findlocationcount('{0}','{1}')";
                        break;
                    case "Metaphone":
                        // {0} is unquoted because GetSmartFindStringMetaphone returns a SQL
                        // expression that carries its own quotes and metaphone() calls.
                        sFormat += "ishare.ls_findlocationcountmp({0},'{1}')";
                        break;
                    case "AllMetaphone":
                        // Replaces the whole SELECT prefix: {0} is a boolean condition from
                        // GetSmartFindStringAllMetaphone and {1} is either empty or an AND
                        // type='...' clause.
                        sFormat = "SELECT count(*) FROM ishare._astunlocationlookup WHERE {0} {1}";
                        break;
                    case "UniqueId":
                        sFormat += "ishare.ls_finduniqueidcount('{0}','{1}')";
                        break;
                    case "Parent":
                        //No longer support Parent Search
                        sFormat = string.Empty;
                        break;
                    default:
                        logger.Error("LocationSearch: Invalid SearchType '" + sSearchType + "'");
                        sFormat = string.Empty;
                        break;
                }
            }
            else //Return results formatter
            {
                sFormat = "SELECT * FROM ";
                switch (sSearchType)
                {
                    case "Location":
                        sFormat += "ishare.ls_findlocation('{0}','{1}','{2}','{3}')";
                        break;
                    case "Metaphone":
                        sFormat += "ishare.ls_findlocationmp({0},'{1}','{2}','{3}')";
                        break;
                    case "AllMetaphone":
                        // Rows whose name starts with a digit (ASCII 48 to 57) sort by that
                        // number. The rest share 999999 and then sort by name. Rank is a fixed
                        // ls_numtopct(0.0) value that PostSearchManipulate may replace.
                        sFormat = "SELECT uniqueid, parent, name, type, x, y, ishare.ls_numtopct(0.0) AS \"Rank\",name AS \"DisplayName\", ishare.ls_zoom() AS \"Zoom\"  FROM ishare._astunlocationlookup WHERE {0} {1} ORDER BY CASE WHEN ascii(name)>47 AND ascii(name)<58 THEN  to_number(name, '999999') ELSE 999999 END ASC,name ASC LIMIT {2} OFFSET {3}";
                        break;
                    case "UniqueId":
                        sFormat += "ishare.ls_finduniqueid('{0}','{1}','{2}','{3}')";
                        break;
                    case "Parent":
                        sFormat += "ishare.ls_findparent('{0}','{1}','{2}','{3}')";
                        break;
                    default:
                        logger.Error("LocationSearch: Invalid SearchType '" + sSearchType + "'");
                        sFormat = "";
                        break;
                }
            }
            return sFormat;
        }

        /// <summary>
        /// Normalises the search string and splits it into tokens, resetting and then filling the
        /// number, word and postcode fields; it returns the tokens joined by &amp;. Example: if no
        /// postcode is parsed, "12 High Street." becomes 12&amp;high&amp;street, with _saNumbers
        /// {12} and _saWords {high, street}.
        /// </summary>
        private string ManipulateSearch(string sSearchString)
        {
            string s = sSearchString.ToLower();

            string sPC = string.Empty;

            // Every field is cleared first, so nothing carries over from a previous search on this
            // instance.
            _saNumbers = null;
            _saWords = null;
            _saWords1 = null;
            _saWords2 = null;
            _sPostcode = string.Empty;
            _bNumbers = false;
            _bWords = false;
            _bPostcode = false;
            // These characters are removed outright. & and | go before & is reused below as the
            // token separator.
            s = Replace(s, "!", "");
            s = Replace(s, ")", "");
            s = Replace(s, "(", "");
            s = Replace(s, "&", "");
            s = Replace(s, "|", "");
            s = Replace(s, "/", "");
            s = Replace(s, @"\", "");
            s = Replace(s, ">", "");
            s = Replace(s, "<", "");
            s = Replace(s, ".", "");
            // Splitting on single spaces and re-joining only the non-empty pieces collapses runs
            // of spaces, so "a  b" becomes "a b".
            string[] s0 = s.Split(' ');
            s = string.Empty;
            foreach (string sVal in s0)
            {
                if (sVal.Length > 0)
                {
                    s += " " + sVal;
                }
            }
            sSearchString = s.Trim();
            // When a postcode is found, its text is cut out of the lowercased string and
            // re-appended at the end without spaces. It then forms a single token that matches sPC
            // exactly in the loop below.
            if (_adrutil.ParsePostcode(sSearchString))
            {
                sPC = _adrutil.sParsedPostcode;
                _sPostcode = sPC;
                s = sSearchString.ToLower().Replace(sPC.ToLower(), ""); //remove original pc
                if (sPC.IndexOf(" ") > -1)
                {
                    sPC = sPC.Replace(" ", ""); //remove spaces
                }
                s = s.Trim() + " " + sPC; //push at end
                s = s.Trim();
                string[] s1 = s.Split(' ');
                s = string.Empty;
                foreach (string sVal in s1)
                {
                    if (sVal.Length > 0)
                    {
                        s += " " + sVal;
                    }
                }
                s = s.Trim();
                _bPostcode = true;
            }
            else
            {
                s = sSearchString;
                _sPostcode = string.Empty;
            }
            // Spaces and apostrophes both become separators, so john's splits into john and s.
            s = s.Replace(" ", "&");
            s = s.Replace("'", "&");
            string[] sa = s.Split('&');
            s = string.Empty;
            foreach (string sValue in sa)
            {
                if (sValue.Length > 0)
                {
                    s += "&" + sValue;
                    // The postcode token is kept out of both arrays because it is held in
                    // _sPostcode.
                    if (sValue != sPC)
                    {
                        // Only the first character decides: 12a counts as a number and a12 as a
                        // word.
                        if (Char.IsNumber(sValue, 0))
                        {
                            _saNumbers = (string[])_arrutil.ExpandArray(_saNumbers, sValue);
                        }
                        else
                        {
                            _saWords = (string[])_arrutil.ExpandArray(_saWords, sValue);
                            _saWords1 = (string[])_arrutil.ExpandArray(_saWords1, sValue);
                            _saWords2 = (string[])_arrutil.ExpandArray(_saWords2, sValue);
                        }
                    }
                }
            }
            if (_saWords != null)
            {
                _bWords = true;
            }
            if (_saNumbers != null)
            {
                _bNumbers = true;
            }
            // Drops the leading & that the loop adds before the first token.
            s = s.Trim(new char[] { '&' });
            return s;
        }

        /// <summary>
        /// Wrapper over string.Replace that only calls it when the target occurs; otherwise it
        /// returns the input unchanged.
        /// </summary>
        private string Replace(string sOriginal, string sToReplace, string sWith)
        {
            string sOut = sOriginal;
            if (sOriginal.IndexOf(sToReplace) > -1)
            {
                sOut = sOriginal.Replace(sToReplace, sWith);
            }
            return sOut;
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a SQL '...' literal; null is returned as
        /// null.
        /// </summary>
        private string EscapeSqlLiteral(string sValue)
        {
            string sOut = sValue;
            if (sValue != null)
            {
                sOut = sValue.Replace("'", "''");
            }
            return sOut;
        }

        /// <summary>
        /// Wraps each whole-word, case-insensitive occurrence of every search word in
        /// &lt;b&gt;&lt;/b&gt;, keeping the casing from sIn. sCheck is a same-length copy with
        /// commas and hyphens turned into spaces. Indexes found in it therefore apply to sOut too,
        /// and a word next to a comma still counts as whole. Example: "12 High Street, Town" with
        /// the word high gives "12 &lt;b&gt;High&lt;/b&gt; Street, Town".
        /// </summary>
        private string PSMHighlightWords(string sIn)
        {
            string sOut = sIn;
            string sCheck = sOut.Replace(",", " ").Replace("-", " "); //remove , and - 
            if (_saWords != null)
            {
                for (int i = 0; i < _saWords.Length; i++)
                {
                    // The second pass tries the _saWords2 entry and is skipped when it equals the
                    // _saWords entry, since the first pass already covered it.
                    for (int j = 0; j < 2; j++) //go both ways (original(test) then metaphone(test2))
                    {
                        string sTest = string.Empty;
                        string sTest1 = string.Empty;
                        if (j == 0)
                        {
                            sTest = _saWords[i];
                        }
                        else
                        {
                            if (_saWords[i] == _saWords2[i])
                            {
                                break; //exit 2nd j loop as they're identical
                            }
                            sTest = _saWords2[i];
                        }
                        sTest1 = sTest;
                        bool bOk;
                        bool bExit = false;
                        int iUpto = 0;
                        while (!bExit)
                        {
                            //find word in string as long as it matches some conditions
                            int iWord = sCheck.ToLower().IndexOf(sTest1.ToLower(), iUpto);
                            bOk = true;
                            if (iWord > -1) //found the word
                            {
                                // check either side of word
                                if (iWord > 0 && sCheck[iWord - 1] != ' ')
                                {
                                    bOk = false;
                                }
                                if (bOk && iWord + sTest1.Length < sCheck.Length && sCheck[iWord + sTest1.Length] != ' ')
                                {
                                    bOk = false;
                                }
                                // Text directly preceded by <b> is skipped, so the same span is
                                // not wrapped twice.
                                if (bOk && iWord > 3 && sCheck.Substring(iWord - 3, 3) == "<b>")
                                {
                                    bOk = false;
                                }
                                if (bOk)
                                {
                                    // Both strings get the same insertion so their indexes stay
                                    // aligned for the next search.
                                    string sTemp = sOut.Substring(iWord, sTest.Length); //just the word that matched
                                    sOut = sOut.Substring(0, iWord) + "<b>" + sTemp + "</b>" + sOut.Substring(iWord + sTemp.Length);
                                    sCheck = sCheck.Substring(0, iWord) + "<b>" + sTemp + "</b>" + sCheck.Substring(iWord + sTemp.Length);
                                    // Resumes one character into the wrapped word, after the
                                    // three-character <b>. This is past the start of this
                                    // occurrence, so it is not found again.
                                    iUpto = iWord + 4; //chars aded
                                }
                                else
                                {
                                    iUpto = iWord + 1; //some conditions failed so try again one on so next instance from here
                                }
                            }
                            else
                            {
                                bExit = true; //must have checked all instances
                            }
                        }
                    }
                }
            }
            return sOut;
        }

        /// <summary>
        /// Rewrites the display text in the third column of every row. It bolds the parsed
        /// postcode, collapses double spaces, optionally bolds search words and merges adjacent
        /// bold runs across separators. With bRedoRank it also writes a percentage into the seventh
        /// column. Columns are addressed by position, so result tables must keep that layout.
        /// </summary>
        private void PostSearchManipulate(iShareDataTable isdTable, long lNumRecs, bool bRedoRank, bool bHLWords, bool bHLPC)
        {
            DataTable tbl = isdTable.RawTableContent;
            string sTest;
            string sIn;
            string sPCFormatted = "<b>" + _sPostcode + "</b>";
            foreach (DataRow rw in tbl.Rows)
            {
                //format postcode bold
                if (_sPostcode.Length > 0)
                {
                    sTest = rw[2].ToString(); //could be pc
                    // The match is case-sensitive and uses _sPostcode as parsed, spaces included.
                    // Text that already holds the bold form is left unchanged.
                    if (sTest.IndexOf(_sPostcode) > -1 && sTest.IndexOf(sPCFormatted) == -1) //contains pc but not formatted already
                    {
                        sIn = sTest.Replace(_sPostcode, sPCFormatted); //replace the pc so its formatted bold and put into displayname
                        rw[2] = sIn;
                    }
                }
                sTest = rw[2].ToString();
                string sTmp = sTest;
                // Loops because a single pass turns three spaces into two.
                while (sTmp.IndexOf("  ") > -1) //remove double spaces
                {
                    sTmp = Replace(sTmp, "  ", " ");
                }
                sIn = sTmp;
                if (bHLWords)
                {
                    // bold all the words, "likes" note the 's, but not on 's !"
                    sIn = PSMHighlightWords(sIn);
                }
                // tidy up bad bolds
                sIn = Replace(sIn, "(<b>", "<b>("); // put formatting outside the brackets
                sIn = Replace(sIn, "</b>)", ")</b>"); // put formatting outside the brackets
                sIn = Replace(sIn, "</b>'<b>", "'"); // remove inner formatting between ' and "on
                sIn = Replace(sIn, "</b>, <b>", ", "); // remove formatting over comma and space after
                // Merges runs bolded word by word, so <b>High</b> <b>Street</b> becomes <b>High
                // Street</b>.
                sIn = Replace(sIn, "</b> <b>", " "); //check all cases of </b> and <b> removed
                sIn = Replace(sIn, "</b>-<b>", "-");
                sIn = Replace(sIn, "</b> & <b>", " & ");
                // put back lower case "s
                sIn = Replace(sIn, "'S", "'s");
                sIn = Replace(sIn, "'<b>S</b>", "'<b>s</b>");
                rw[2] = sIn;
                //set correct "Rank"
                if (bRedoRank)
                {
                    // Rank is the share of visible characters that are bold, ignoring tags, spaces
                    // and commas. Example: "12 <b>High</b> Street" has 12 countable characters, 4
                    // of them bold, so 4 / 12 * 100 gives 33%.
                    int iLen = sIn.Length;
                    int iCnt = 0;
                    bool bInsideFormatter = false;
                    for (int i = 0; i < sIn.Length; i++)
                    {
                        string sCheck = sIn.Substring(i);
                        //check all formatter characters
                        if (sCheck.StartsWith("<b>"))
                        {
                            bInsideFormatter = true;
                            // Skips the rest of the tag; the loop's own increment covers its last
                            // character.
                            i += 2;
                            iLen -= 3;
                        }
                        else if (sCheck.StartsWith("</b>"))
                        {
                            bInsideFormatter = false;
                            i += 3;
                            iLen -= 4;
                        }
                        else if (sCheck.StartsWith(" ") || sCheck.StartsWith(","))
                        {
                            iLen--;
                        }
                        else if (bInsideFormatter)
                        {
                            iCnt++;
                        }
                    }
                    double dRank = (double)iCnt / iLen * 100;
                    string sRank = dRank.ToString("#0") + "%";
                    rw[6] = sRank; // relevant count
                }
            }
        }

        #endregion

        #region Smart Searching code

        /// <summary>
        /// Runs one search using the chosen token kinds and level iType. It builds the find text,
        /// optionally runs the count query, then fetches up to iLimit + 1 rows and returns true
        /// when any row came back. lResult is the fetched row count before trimming, so a value of
        /// iLimit + 1 tells the caller more rows exist. lTotalResult is the count query's value or
        /// 0. Exceptions are logged and reset lResult to 0.
        /// </summary>
        private bool QueryLocationSmartAttempt(bool bNumbers, bool bWords, bool bPostcode, string sDataType, int iLimit, int iOffset, int iType, out long lResult, out DataTable dtResult, bool bUseOriginal, bool bGetTotals, out long lTotalResult)
        {
            bool bOk = false;
            long lTotal = 0;
            long lTotal1 = 0;
            string sSearchType = string.Empty;
            string sFind = string.Empty;
            string sFind1 = string.Empty;
            DataTable dt = new DataTable("tempLocSearch");
            // Escaped once here. For AllMetaphone it is then wrapped in an AND type= clause;
            // otherwise it fills the quoted {1} of the function call.
            sDataType = EscapeSqlLiteral(sDataType);
            try
            {
                // An iType outside the three constants leaves sSearchType empty, so
                // GetFormatString logs it and the results query is skipped.
                switch (iType)
                {
                    case SEARCH_TS_STANDARD:
                        sSearchType = "Location";
                        sFind = GetSmartFindStringStandard(bNumbers, bWords, bPostcode);
                        break;
                    case SEARCH_TS_METAPHONE:
                        sSearchType = "Metaphone";
                        sFind = GetSmartFindStringMetaphone(bNumbers, bWords, bPostcode, bUseOriginal);
                        break;
                    case SEARCH_ALL_METAPHONE:
                        sSearchType = "AllMetaphone";
                        sFind = GetSmartFindStringAllMetaphone(bNumbers, bWords, bPostcode, bUseOriginal);
                        break;
                }
                if (iType == SEARCH_ALL_METAPHONE && sDataType != "")
                {
                    sDataType = "AND type='" + sDataType + "'";
                }
                // The totals template is fetched even without bGetTotals, because its emptiness
                // decides below whether the results query runs.
                sFind1 = GetFormatString(sSearchType, true); //get totals
                if (bGetTotals)
                {
                    string sTotalSql = string.Format(sFind1, sFind, sDataType);
                    DataTable dtTemp = new DataTable("tempLocSearch"); //needs the alias!
                    dtTemp = _conn.Retrieve(sTotalSql, -1);
                    dtTemp.TableName = "tempLocSearch";
                    lTotal1 = long.Parse(dtTemp.Rows[0][0].ToString());
                }
                if (sFind1.Length > 0)
                {
                    sFind1 = GetFormatString(sSearchType, false); //get results
                    if (sFind1.Length > 0)
                    {
                        // Asks for one extra row so the caller can tell whether another page
                        // exists. Example: iLimit 10 gives LIMIT 11; if 11 rows come back, row
                        // index 10 is deleted and lResult is 11.
                        sFind = string.Format(sFind1, sFind, sDataType, iLimit + 1, iOffset);
                        //sFind is full sQL string ready for execution
                        //Execute the SQL
                        logger.Info("SQL: " + sFind);
                        dt = _conn.Retrieve(sFind, -1);
                        dt.TableName = "tempLocSearch";
                        // This counts the rows fetched, not the count query's result.
                        lTotal = long.Parse(dt.Rows.Count.ToString());
                        if (lTotal > 0) //got at least some results
                        {
                            bOk = true;
                            if (lTotal == iLimit + 1) //got 1 more record than we're showing so remove the extra (for moreButton)
                            {
                                // AcceptChanges removes the deleted row from the table instead of
                                // leaving it marked as deleted.
                                dt.Rows[iLimit].Delete();
                                dt.AcceptChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error in SmartAttempt", ex);
                lTotal = 0;
            }
            lResult = lTotal;
            lTotalResult = lTotal1; // get totals
            dtResult = dt;
            return bOk;
        }

        /// <summary>
        /// Builds plain find text for ls_findlocation: numbers, then words, then the spaceless
        /// postcode, all joined by &amp;. Example: numbers {12} and words {high, street} give
        /// 12&amp;high&amp;street.
        /// </summary>
        private string GetSmartFindStringStandard(bool bNumbers, bool bWords, bool bPostcode) //ts
        {
            string sFind = string.Empty;
            if (bNumbers)
            {
                sFind += string.Join("&", _saNumbers);
            }
            if (bWords)
            {
                if (sFind.Length > 0)
                {
                    sFind += "&";
                }
                sFind += string.Join("&", _saWords1); //just the original words
            }
            if (bPostcode)
            {
                if (sFind.Length > 0)
                {
                    sFind += "&";
                }
                sFind += _sPostcode.Replace(" ", ""); //strip spaces
            }
            return sFind;
        }

        /// <summary>
        /// Builds a SQL string expression rather than a literal. Numbers sit in a quoted literal,
        /// each word goes through metaphone(word,30), and the parts are joined with ||'&amp;'||.
        /// Example: numbers {12} and words {high, street} give
        /// '12&amp;'||metaphone('high',30)||'&amp;'||metaphone('street',30).
        /// </summary>
        private string GetSmartFindStringMetaphone(bool bNumbers, bool bWords, bool bPostcode, bool bUseOriginal) //tsmp
        {
            string sFind = string.Empty;
            int i = 0;
            if (bNumbers)
            {
                sFind = "'" + string.Join("&", _saNumbers);
            }
            if (bWords)
            {
                if (sFind.Length > 0)
                {
                    sFind += "&'||";
                }
                for (; i < _saWords.Length; i++)
                {
                    string sTest = string.Empty;
                    if (bUseOriginal)
                    {
                        sTest = _saWords2[i];
                    }
                    else
                    {
                        sTest = _saWords[i];
                    }
                    sFind += "metaphone('" + sTest + "',30)";
                    if (i + 1 < _saWords.Length) //if next word exists then add space char
                    {
                        sFind += "||'&'||";
                    }
                }
            }
            if (bPostcode)
            {
                if (sFind.Length > 0)
                {
                    // After a metaphone call a new literal must be opened with ||'. After numbers
                    // the literal is still open, so only & is added.
                    if (sFind[sFind.Length - 1] == ')')
                    {
                        sFind += "||'&";
                    }
                    else
                    {
                        sFind += "&";
                    }
                }
                sFind += _sPostcode.Replace(" ", ""); //strip spaces
            }
            // Closes the literal unless the text ends with a metaphone call. This reads the last
            // character, so at least one token kind must be requested.
            if (sFind[sFind.Length - 1] != ')')
            {
                sFind += "'";
            }
            return sFind;
        }

        /// <summary>
        /// Builds a WHERE condition over the idxmpall column. Each number must appear
        /// space-delimited, the spaceless postcode must appear after a space, each word's metaphone
        /// must appear, and all words together go to ls_findlocationmpall. Example: numbers {12}
        /// and words {high, st} give strpos(idxmpall, ' 12 ')&gt;0 AND
        /// strpos(idxmpall,metaphone('high',30))&gt;0 AND strpos(idxmpall,metaphone('st',30))&gt;0
        /// AND ishare.ls_findlocationmpall(idxmpall,'high st').
        /// </summary>
        private string GetSmartFindStringAllMetaphone(bool bNumbers, bool bWords, bool bPostcode, bool bUseOriginal)
        {
            string sFind = string.Empty;
            int i = 0;
            if (bNumbers)
            {
                for (; i < _saNumbers.Length; i++)
                {
                    string sTest = _saNumbers[i];
                    sFind += "strpos(idxmpall, ' " + sTest + " ')>0"; // numbers are correctly stored as we found them to match accuratley
                    if (i + 1 < _saNumbers.Length) //if next word exists then add space char
                    {
                        sFind += " AND ";
                    }
                }
            }
            if (bPostcode)
            {
                if (sFind.Length > 0)
                {
                    sFind += " AND ";
                }
                sFind += "strpos(idxmpall, ' " + _sPostcode.Replace(" ", "") + "')>0";
            }
            if (bWords)
            {
                // sBits starts with its own AND, so it is appended straight after the last word
                // condition.
                string sBits = " AND ishare.ls_findlocationmpall(idxmpall,'";
                if (sFind.Length > 0)
                {
                    sFind += " AND ";
                }
                // i is reset because the number loop above may have advanced it.
                for (i = 0; i < _saWords.Length; i++)
                {
                    string sTest = string.Empty;
                    if (bUseOriginal)
                    {
                        sTest = _saWords2[i];
                    }
                    else
                    {
                        sTest = _saWords[i];
                    }
                    sFind += "strpos(idxmpall,metaphone('" + sTest + "',30))>0";
                    if (i + 1 < _saWords.Length) //if next word exists then add space char
                    {
                        sFind += " AND ";
                    }
                    if (i > 0)
                    {
                        sBits += " " + sTest;
                    }
                    else
                    {
                        sBits += sTest;
                    }
                }
                sFind += sBits + "')";
            }
            return sFind;
        }

        /// <summary>
        /// Runs the search cascade over the tokens parsed by ManipulateSearch. It returns a data
        /// set holding the first non-empty result, or an empty set when nothing matched. Each
        /// attempt after the first is guarded by !bOk, so it runs only when earlier ones returned
        /// no rows. The out values hold whichever attempt ran last. Levels switched off in
        /// configuration are skipped.
        /// </summary>
        private iShareDataSet QueryLocationSmart(string sDataType, int iStartIndex, int iNumberOnPage, bool bRedoRank, bool bGetTotals)
        {
            iShareDataSet isds = new iShareDataSet();
            DataTable dtTmpRes = null;
            int iAttempts = 0;
            int iLevel = 0;
            long lTmpRes = 0;
            long lTotalTmpRes = 0;
            bool bHLWords = false;
            bool bHLPC = false;
            bool bOk = false;

            #region Search SubLevel1

            // Level 1 order: numbers+words+postcode, words+postcode, numbers+postcode, postcode,
            // numbers+words, words, numbers. Words are highlighted afterwards only when the match
            // came from a postcode attempt without words, or when level 1 found nothing.
            if (_bUseSearchType1)
            {
                logger.Info("Level1: TSearch");
                iLevel = 1;
                //May 2016, reviewed numerous options and decided to keep the level 1 levels the same ?decision? was made to use the first intense method i.e. have all the values
                //have always found words above numbers and therefore showing the correct addres, but will need to see if any issues remain with this.
                //decided to retain the Postcode search in Level 1 as postcodes commonly searched upon and less intensive that the 3 (numbers, words, postcode) search
                #region L1
                #region a111
                if (_bNumbers && _bWords && _bPostcode)
                {
                    // Each attempt overwrites lTmpRes, dtTmpRes and lTotalTmpRes, so an empty
                    // attempt's values are replaced by the next one.
                    bOk = QueryLocationSmartAttempt(true, true, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a101
                if (!bOk && _bWords && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(false, true, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a011
                if (!bOk && _bNumbers && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(true, false, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                    if (bOk)
                    {
                        bHLWords = true;
                    }
                }
                #endregion
                #region a001
                if (!bOk && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(false, false, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                    if (bOk)
                    {
                        bHLWords = true;
                    }
                }
                #endregion
                #region a110
                if (!bOk && _bNumbers && _bWords)
                {
                    bOk = QueryLocationSmartAttempt(true, true, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a010
                if (!bOk && _bWords)
                {
                    bOk = QueryLocationSmartAttempt(false, true, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a100
                if (!bOk && _bNumbers)
                {
                    bOk = QueryLocationSmartAttempt(true, false, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_STANDARD, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #endregion
            }

            #endregion

            // Any match from level 2 or 3 has its words highlighted.
            if (!bOk)
            {
                bHLWords = true;
            }

            #region Search SubLevel2

            // Levels 2 and 3 only run attempts that include words, so a search of just numbers and
            // a postcode ends after level 1.
            if (!bOk && _bUseSearchType2)
            {
                logger.Info("Level2: TSearch Metaphone");
                iLevel = 2;
                #region L2
                #region a111
                if (!bOk && _bNumbers && _bWords && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(true, true, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a101
                if (!bOk && _bWords && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(false, true, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a110
                if (!bOk && _bNumbers && _bWords)
                {
                    bOk = QueryLocationSmartAttempt(true, true, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a010
                if (!bOk && _bWords)
                {
                    bOk = QueryLocationSmartAttempt(false, true, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_TS_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #endregion
            }

            #endregion

            if (!bOk)
            {
                bHLPC = true;
            }

            #region Search SubLevel3

            if (!bOk && _bUseSearchType3)
            {
                logger.Info("Level3: Metaphone All");
                iLevel = 3;
                #region L3
                #region a111
                if (!bOk && _bNumbers && _bWords && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(true, true, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_ALL_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a101
                if (!bOk && _bWords && _bPostcode)
                {
                    bOk = QueryLocationSmartAttempt(false, true, true, sDataType, iNumberOnPage, iStartIndex, SEARCH_ALL_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a110
                if (!bOk && _bNumbers && _bWords)
                {
                    bOk = QueryLocationSmartAttempt(true, true, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_ALL_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #region a010
                if (!bOk && _bWords)
                {
                    bOk = QueryLocationSmartAttempt(false, true, false, sDataType, iNumberOnPage, iStartIndex, SEARCH_ALL_METAPHONE, out lTmpRes, out dtTmpRes, false, bGetTotals, out lTotalTmpRes);
                    iAttempts++;
                }
                #endregion
                #endregion
            }

            #endregion
            // Extended properties carry paging data to the caller. Total is the fetched count
            // (iNumberOnPage + 1 when more rows exist), GrandTotal is the count query result or 0,
            // Attempts is how many queries ran, and Level is the last level entered.
            if (lTmpRes > 0)
            {
                dtTmpRes.ExtendedProperties["Total"] = lTmpRes; //just to get the relevant totals for grid paging
                dtTmpRes.ExtendedProperties["GrandTotal"] = lTotalTmpRes;
                dtTmpRes.ExtendedProperties["Attempts"] = iAttempts; //number of query attempts
                dtTmpRes.ExtendedProperties["Level"] = iLevel; //max 3, -1 is fatal error traping
                iShareDataTable isdTable = new iShareDataTable();
                isdTable.RawTableContent = dtTmpRes;
                isds.Add(isdTable);
                // Post-processing runs after the table is added and edits the same DataTable in
                // place.
                PostSearchManipulate(isdTable, lTmpRes, bRedoRank, bHLWords, bHLPC);
            }
            return isds;
        }

        #endregion

        /// <summary>
        /// When a general failure occurs either in the class or Recursive searches
        /// </summary>
        /// <returns></returns>
        private DataTable BuildExceptionResult()
        {
            // Nine string columns in the result layout callers read, with DisplayName at index 2
            // and Rank at index 6.
            DataTable tbl = new DataTable("FATAL")
            {
                Columns = {
                    { "UniqueId", typeof(string) },
                    { "Parent", typeof(string) },
                    { "DisplayName", typeof(string) },
                    { "Type", typeof(string) },
                    { "X", typeof(string) },
                    { "Y", typeof(string) },
                    { "Rank", typeof(string) },
                    { "Name", typeof(string) },
                    { "Zoom", typeof(string) },
                }
            };
            DataRow dRow = tbl.NewRow();
            dRow["DisplayName"] = "FATAL ERROR in LocationSearch";
            tbl.Rows.Add(dRow);
            // A Level of -1 marks this table as an error result.
            tbl.ExtendedProperties["Total"] = 1;
            tbl.ExtendedProperties["Attempts"] = 1;
            tbl.ExtendedProperties["Level"] = -1;
            return tbl;
        }

        /// <summary>
        /// Locationsearch Query from ws_locationsearch.aspx code
        /// Does everything in one
        /// </summary>
        public iShareDataSet QueryLocation(string sSearchString, string sSearchType, string sDataType, int iStartIndex, int iNumberOnPage)
        {
            // Convenience overload with no rank recompute and no count query in smart searches.
            return QueryLocation(sSearchString, sSearchType, sDataType, iStartIndex, iNumberOnPage, false, false);
        }

        /// <summary>
        /// Main entry; an empty search string returns an empty data set. ManipulateSearch runs
        /// first because every later step reads the fields it sets. "Location" goes to the smart
        /// cascade. Other types build find text, count the matches and fetch one page, leaving
        /// words and postcode unhighlighted.
        /// </summary>
        public iShareDataSet QueryLocation(string sSearchString, string sSearchType, string sDataType, int iStartIndex, int iNumberOnPage, bool bRedoRank, bool bGetTotals)
        {
            //remodelled to implement the RecursiveSearch type results to improve "Smart" search results
            iShareDataSet ds = new iShareDataSet();
            long lTotal = 0;
            try
            {
                if (sSearchString.Length > 0)
                {
                    #region Recursive Search initiation

                    logger.Info("Location search: " + sSearchString);
                    // For UniqueId and Parent, this &-joined token string is the find text passed
                    // straight to the templates.
                    string sFind = ManipulateSearch(sSearchString);
                    //look at new recursive method for removing unwanted queries while keeping quick responses and key searching when possible
                    if (sSearchType == "Location")
                    {
                        ds = QueryLocationSmart(sDataType, iStartIndex, iNumberOnPage, bRedoRank, bGetTotals);
                    }
                    else
                    {
                        // The metaphone searches take their find text as SQL built from the parsed
                        // words, as the smart search builds it; each value stands in a quoted literal.
                        if (sSearchType == "Metaphone")
                        {
                            sFind = GetSmartFindStringMetaphone(_bNumbers, _bWords, _bPostcode, false);
                        }
                        else if (sSearchType == "AllMetaphone")
                        {
                            sFind = GetSmartFindStringAllMetaphone(_bNumbers, _bWords, _bPostcode, false);
                            // For AllMetaphone the type filter is folded into the condition and
                            // sDataType is cleared, so the template's {1} stays empty.
                            if (sDataType != "")
                            {
                                sFind += " AND type='" + EscapeSqlLiteral(sDataType) + "'";
                            }
                            sDataType = "";
                        }
                        // A page size of 1 skips the count query and takes the total as 1.
                        if (iNumberOnPage == 1)
                        {
                            lTotal = 1;
                        }
                        else
                        {
                            //Get total number of records for nav
                            lTotal = GetLocationQueryTotal(sFind, sSearchType, sDataType);
                        }
                        if (lTotal > 0)
                        {
                            //Get actual results dataset
                            DataTable tbl = GetLocationQueryResult(sFind, sSearchType, sDataType, iStartIndex, iNumberOnPage);
                            //pass overall total in DataTable
                            tbl.ExtendedProperties["Total"] = lTotal;
                            iShareDataTable isdTable = new iShareDataTable();
                            isdTable.RawTableContent = tbl;
                            ds.Add(isdTable);
                            PostSearchManipulate(isdTable, lTotal, bRedoRank, false, false);
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                logger.Fatal("General Exception", ex);
                DataTable tbl = BuildExceptionResult();
                iShareDataTable isdTable = new iShareDataTable();
                isdTable.RawTableContent = tbl;
                ds.Add(isdTable);
            }
            return ds;
        }

        /// <summary>
        /// Returns the total number of records matching the search
        /// </summary>
        /// <param name="sFind"></param>
        /// <param name="sSearchType"></param>
        /// <param name="sDataType"></param>
        /// <returns></returns>
        private long GetLocationQueryTotal(string sFind, string sSearchType, string sDataType)
        {
            // Count query for the non-smart path. Empty find text, an empty template (as for
            // Parent) or any exception gives 0, which makes QueryLocation skip the results query.
            DataTable tbl = new DataTable("tempLocSearch"); //needs the alias!
            long l = 0;
            try
            {
                if (sFind.Length > 0)
                {
                    string sFormat = GetFormatString(sSearchType, true);
                    if (sFormat.Length > 0)
                    {
                        string sql = string.Format(sFormat, sFind, EscapeSqlLiteral(sDataType));
                        logger.Info("SQL: " + sql);
                        tbl = _conn.Retrieve(sql, -1);
                        tbl.TableName = "tempLocSearch";
                        l = long.Parse(tbl.Rows[0][0].ToString());
                    }
                }
            }
            catch
            {
                l = 0;
            }
            return l;
        }

        /// <summary>
        /// Returns all the columns in the form of data table
        /// </summary>
        /// <param name="sFind"></param>
        /// <param name="iOffset">start at iOffset - usually 1</param>
        /// <param name="iLimit">Close after iLimit have been returned</param>
        /// <returns>Datatable or NULL</returns>
        public DataTable GetLocationQueryResult(string sFind, string sSearchType, string sDataType, int iOffset, int iLimit)
        {
            // An empty template returns an empty table named tempLocSearch, and a database error
            // is logged and returns null. Only sDataType is escaped here; sFind goes into the
            // template as given.
            try
            {
                DataTable tbl = new DataTable("tempLocSearch");
                string sFormat = GetFormatString(sSearchType, false);
                if (sFormat.Length > 0)
                {
                    // Unlike the smart path, exactly iLimit rows are requested, so no extra row
                    // signals another page.
                    string sql = string.Format(sFormat, sFind, EscapeSqlLiteral(sDataType), iLimit, iOffset);
                    logger.Info("SQL: " + sql);
                    tbl = _conn.Retrieve(sql, -1);
                    tbl.TableName = "tempLocSearch";
                }
                return tbl;
            }
            catch(Exception ex)
            {
                logger.Error("LocationSearch: An exception occurred when querying the database ", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the Total number of records stored in the lookup column
        /// </summary>
        /// <returns></returns>
        public long GetTotalNumberOfRecords()
        {
            // Counts every row in the lookup table regardless of any search; returns 0 on error.
            long lTot = 0;
            string sSQL = "SELECT count(*) FROM ishare._astunlocationlookup";

            try
            {
                DataTable tbl = new DataTable("tempLocSearch"); //needs the alias!
                tbl = _conn.Retrieve(sSQL, -1);
                tbl.TableName = "tempLocSearch";
                lTot = long.Parse(tbl.Rows[0][0].ToString());
            }
            catch (Exception ex)
            {
                logger.Error("LocationSearch: An exception when getting total number of records", ex);
                lTot = 0;
            }
            return lTot;
        }

        /// <summary>
        /// Level switches come from application configuration. If all three are off, level 1 is
        /// re-enabled so QueryLocationSmart has at least one level to run.
        /// </summary>
        public LocationSearch(ObridorPGDBConnection connection)
        {
            _conn = connection;
            _adrutil = new AddressUtils();
            _arrutil = new ArrayUtils();
            _bUseSearchType1 = Shared.Config.App.Config.LocationSearch.UseType1;
            _bUseSearchType2 = Shared.Config.App.Config.LocationSearch.UseType2;
            _bUseSearchType3 = Shared.Config.App.Config.LocationSearch.UseType3;
            if (!_bUseSearchType1 && !_bUseSearchType2 && !_bUseSearchType3)
            {
                _bUseSearchType1 = true; //override to ensure a search can be completed
            }
        }
    }
}
