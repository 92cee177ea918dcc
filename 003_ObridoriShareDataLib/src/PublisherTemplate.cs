using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Collections.Specialized;
using Obridor.Shared.Core;
using Obridor.Shared.Config;
using Obridor.iShareData.Lib;

using log4net;

namespace Obridor.iShareData.Lib
{
	/// <summary>
	/// Renders a .tmplt file by replacing ##...## tags with request values, data service rows, page
	/// navigation and form fields.
	/// </summary>
	public class PublisherTemplate
	{
		#region Member variables

        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");

		private string _sTemplateFileName = string.Empty;
		private string _sFilter = string.Empty;
		private string _sOrderBy = string.Empty;
		private string _siShareMapsURL = string.Empty;
		private string _sFormValues = string.Empty;
		private string _sBasePage = string.Empty;
		private string _sURL = string.Empty;

		private string _sSearchQuery = string.Empty;

		private int _iPageNo;
		private int _iRecordsPerPage;
		private int _iMaxRecords;
		/// <summary>
		/// Flattening is on unless the template contains ##FlattenOff##.
		/// </summary>
		private bool _bFlatten = true;
		private bool _bUseSearch;
		/// <summary>
		/// Upper bound on passes for each tag-processing loop.
		/// </summary>
		private int _iMaxIterations = 30;

		private NameValueCollection _cParameters = new NameValueCollection();
		private string _sErrorMessage = string.Empty;
		
		private string _previousURL = string.Empty;
		private string _backGUID = string.Empty;

		#endregion
		#region Constructor

		public PublisherTemplate(string sTemplateDOC,
								 string sFilterIn, 
								 string sOrderByIn, 
								 string siShareMapsURLIn, 
								 string sFormValuesIn,
								 string sBasePage,
								 int iRecordsPerPageIn,
								 int iPageNoIn,
								 int iMaxRecordsIn,
								 bool useSearch,
								 NameValueCollection cRequestParams)
		{
			_sTemplateFileName = sTemplateDOC;
			_sFilter = sFilterIn;
			_sOrderBy = sOrderByIn;
			_siShareMapsURL = siShareMapsURLIn;
			_sFormValues = sFormValuesIn;
			_sBasePage = sBasePage;
			
			_iRecordsPerPage = iRecordsPerPageIn;
			_iPageNo = iPageNoIn;
			_iMaxRecords = iMaxRecordsIn;
			_bUseSearch = useSearch;

			if (string.IsNullOrEmpty(_siShareMapsURL))
			{
				_siShareMapsURL = App.Config.Web.URL;
			}
			// Only an empty base page gets the default; null stays null, which also skips the base
			// page check in Render.
			if (_sBasePage == "")
			{
				_sBasePage = "getdata.aspx";
			}

			_sURL = _siShareMapsURL + _sBasePage;

			string sPattern = @"(?<parameter>[A-Za-z0-9\-._]+):PARAM";
			
			// The search query comes from the "q:LIKE" key and is null when that key was not sent.
			_sSearchQuery = cRequestParams["q:LIKE"];

			foreach (string sKey in cRequestParams)
			{
				if (sKey != null && Regex.IsMatch(sKey, sPattern))
				{
					Match m = Regex.Match(sKey, sPattern);
					// A key such as "owner:PARAM" is stored under "owner". Its value is copied
					// into page links and hidden fields later.
					_cParameters.Add(m.Groups["parameter"].ToString(), cRequestParams[sKey]);
				}
			}
		}

		#endregion

		#region Core methods

		public string Render()
		{
			logger.Debug("Render");

			string sTemplateString = string.Empty;

			try
			{
				// Only the end of the name is matched: letters, digits, '_' or '-' followed by
				// .tmplt. An empty name skips this check, and the StreamReader below then throws,
				// which ends up as the error message.
				if (!string.IsNullOrEmpty(_sTemplateFileName) && !Regex.Match(_sTemplateFileName, @"[0-9a-z_-]+\.tmplt$", RegexOptions.IgnoreCase).Success)
				{
					logger.ErrorFormat("Template parameter is invalid: {0}", _sTemplateFileName);
					throw new ArgumentException("Template parameter is invalid", "Template");
				}
				if (!string.IsNullOrEmpty(_sFilter))
				{
					// A regular expression for testing the validity of a filter expression. An optional prefix of 'NOT' will be 
					// accepted, and up to 12 subconditions can be given, joined by AND, OR, or commas (but not a mix of the two).
					//
					// Subconditions can be string comparisons using '=', or substring comparisons using LIKE/ILIKE with 
					// % wildcards, number comparison using =,<=,>=, or comparison values spanning a range using BETWEEN.
					//
					// Note that NOT matching conditions is NOT included.

					string strFilterPattern = @"
						^                                                                       # Start of string
							(
								(
									\^[_a-z0-9]{1,}\^                                            # The filter parameter name
									(
										\s?(?:<=|>=|=)\s?                                       # = or <= or =>
										(
											('|"")[^('"")]{0,}('|"")                               # String 
											|
											\d{0,}\.?\d{1,}                                         # or number
										)
										|
										\sin\s\((('|"")[^'""]+('|""),?)+\)                         # In string
										|
										\si?like\s('|"")[^'""]+('|"")                              # i/like string
										|
										\sbetween\s('|"")[^'""]+('|"")\sand\s('|"")[^'""]+('|"")      # Between two values
									)
									(\s+(and|or)\s+)?                                           # Rinse and repeat
								)+
								\^?,?
							)+
						$                                                                       # End of string
					";

					// The request filter is checked against the full pattern here. Template filter
					// tags are checked separately in CheckFilterValidity.
					if (!Regex.Match(_sFilter, strFilterPattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace).Success)
					{
						logger.ErrorFormat("Filter parameter is invalid: {0}", _sFilter);
						throw new ArgumentException("Filter parameter is invalid", "Filter");
					}
				}
				// Sorting is by a single column plus a direction, such as "name:DESCENDING".
				if (!string.IsNullOrEmpty(_sOrderBy) && !Regex.Match(_sOrderBy, @"^[a-z0-9]{1,}:(ASCENDING|DESCENDING)$", RegexOptions.IgnoreCase).Success)
				{
					logger.ErrorFormat("Order By parameter is invalid: {0}", _sOrderBy);
					throw new ArgumentException("Order By parameter is invalid", "Order By");
				}
				if (!string.IsNullOrEmpty(_sBasePage) && !Regex.Match(_sBasePage, @"^[a-z0-9_-]+\.aspx$", RegexOptions.IgnoreCase).Success)
				{
					logger.ErrorFormat("Base page parameter is invalid: {0}", _sBasePage);
					throw new ArgumentException("Base Page parameter is invalid", "BasePage");
				}
               
				// The template is read only after all request values have passed their checks.
				using (StreamReader sr = new StreamReader(_sTemplateFileName))
				{
					sTemplateString = sr.ReadToEnd();
				}

				GetPreviousURL();
				GetBackGUID();

				CheckForHistoryID(ref sTemplateString);

				CheckForPreviousURL(ref sTemplateString);

				// After this we can render
				CheckForFlags(ref sTemplateString);

				ProcessStaticTags(ref sTemplateString);
				ProcessServerVariables(ref sTemplateString);
				ProcessHeaders(ref sTemplateString);

				CheckForConditions(ref sTemplateString);

				ProcessRecordSet(ref sTemplateString);

				ProcessFormTags(ref sTemplateString);
			}
			catch (Exception ex)
			{
				logger.Fatal("Rendering template", ex);
				_sErrorMessage = ex.Message;
			}

			// Do this last regardless
			ProcessAnyErrorMessage(_sErrorMessage, ref sTemplateString);

			return sTemplateString;
		}

        private void GetPreviousURL()
        {
            _previousURL = HttpContext.Current.Request.Headers["x-previous-url"];
        }

        private void GetBackGUID()
        {
            _backGUID = HttpContext.Current.Request.Headers["x-back-guid"];
        }

        private void CheckForHistoryID(ref string sTemplateString)
        {
            // Check if we have a previous URL
            if (string.IsNullOrEmpty(_previousURL))
            {
                return;
            }

            // Try to extract history from the above old URL
            string sHistoryPattern = @"&history=(?<guid>[0-9a-f]{32})";
            // The history id is taken only when the previous URL holds "&history=" followed by 32
            // hex digits. Otherwise ##HistoryID## stays in the template.
            Match oMatchHistory = Regex.Match(_previousURL, sHistoryPattern, RegexOptions.IgnoreCase);

            // Anything to do ?
            if (!oMatchHistory.Success)
            {
                return;
            }

            // Replace the HistoryID with the obtained History
            sTemplateString = Regex.Replace(
                sTemplateString, 
                "##HistoryID##", 
                oMatchHistory.Groups["guid"].Value,
                RegexOptions.IgnoreCase);
        }

        private void CheckForPreviousURL(ref string sTemplateString)
        {
            // Replace the PreviousURL with the provided URL
            string sPreviousURL = _previousURL != null ? HttpUtility.HtmlEncode(_previousURL) : "";
            sTemplateString = Regex.Replace(
                sTemplateString, 
                "##PreviousURL##", 
                sPreviousURL,
                RegexOptions.IgnoreCase);
        }

        private void CheckForConditions(ref string sTemplateString)
        {
            // The lazy match pairs a start with the first End after it, so condition blocks cannot
            // be nested. The template is searched again from the beginning after each replacement,
            // because the indexes change.
            string strPattern = "##ConditionBlock\\.(?<name>[^\\.]+)\\.Start##.*?##ConditionBlock\\.End##";
            Regex re = new Regex(strPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match m = re.Match(sTemplateString);

            while (m.Success)
            {
                string block = m.Value;
                string name = m.Groups["name"].Value;

                // Missing property sections give null, which is passed to the condition as it is.
                string pone = GetProperty(m.Value, 1);
                string ptwo = GetProperty(m.Value, 2);
                string blockTrue = GetResultBlock(m.Value, true);
                string blockFalse = GetResultBlock(m.Value, false);

                string result = "";

                try
                {
                    // Get the condition, and set the two values, and calculate result
                    PublisherConditionCollection pcc = new PublisherConditionCollection();
                    // An unknown condition name is expected to raise ArgumentException, which
                    // removes the whole block. Any other exception leaves this method.
                    IPublisherCondition ipc = pcc[name];
                    ipc.PropertyOne = pone;
                    ipc.PropertyTwo = ptwo;

                    // Replace the matched string with the result block retrived from the condition
                    result = GetResultBlock(block, ipc.Result);
                    // A missing result block gives null, which String.Format writes as an empty
                    // string, so the block disappears.
                    sTemplateString = String.Format("{0}{1}{2}",
                        sTemplateString.Substring(0, m.Index),
                        result,
                        sTemplateString.Substring(m.Index + m.Length)
                    );
                }
                catch (ArgumentException argEx)
                {
                    // Remove the matched string
                    sTemplateString = String.Format("{0}{1}",
                        sTemplateString.Substring(0, m.Index),
                        sTemplateString.Substring(m.Index + m.Length)
                    );

                    // Log this error mesage
                    logger.Error(argEx.Message);
                }

                // Get rest of string
                m = re.Match(sTemplateString);
            }
        }


        private string ProcessCondition(string block, string name)
        {
            string result = "";

            try
            {
                // Get the condition, and set the two values, and calculate result
                PublisherConditionCollection pcc = new PublisherConditionCollection();
                IPublisherCondition ipc = pcc[name];
                ipc.PropertyOne = GetProperty(block, 1);
                ipc.PropertyTwo = GetProperty(block, 2);

                // Get result block
                result = GetResultBlock(block, ipc.Result);
            }
            catch (ArgumentException argEx)
            {
                // Log this error mesage if any
                logger.Error(argEx.Message);
            }

            return result;
        }

        private string GetProperty(string block, int number)
        {
            string strPattern = string.Format(
                "##ConditionBlock\\.Property\\.{0}\\.Start##(?<value>.*?)##ConditionBlock\\.Property\\.{0}\\.End##", 
                number == 1 ? "One" : "Two"
            );

            Regex re = new Regex(strPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match m = re.Match(block);

            if (!m.Success)
            {
                return null;
            }
            return m.Groups["value"].Value;
        }

        private string GetResultBlock(string block, bool result)
        {
            string strPattern = string.Format(
                "##ConditionBlock.Result.{0}.Start##(?<value>.*?)##ConditionBlock.Result.{0}.End##", 
                result ? "True" : "False"
            );

            Regex re = new Regex(strPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match m = re.Match(block);

            if (!m.Success)
            {
                return null;
            }
            return m.Groups["value"].Value;
        }


        private void CheckForFlags(ref string sTemplateString)
		{
			// Flatten flag
			if (sTemplateString.IndexOf("##FlattenOff##") != -1)
			{
				sTemplateString = sTemplateString.Replace("##FlattenOff##", "");
				_bFlatten = false;
				logger.Debug("Flatten set to off.");
			}
		}

        /// <summary>
        /// Expects start tag to be in the format ##XXXXXX.Start##
        /// </summary>
        private void ProcessBlock(ref string template, Match matchStart, bool useBlock)
        {
            // Get the name from the start tag
            string startTag = matchStart.Value;
            // ".Start##" is 8 characters. Tags without that ending are logged and left untouched.
            if (startTag.Substring(startTag.Length - 8) == ".Start##")
            {
                logger.Debug("ProcessBlocks: Start found - " + startTag);
                string name = startTag.Replace(".Start##", ".End##");

                // Looking for the matching end block
                Match end = Regex.Match(template, startTag + ".*?" + name, RegexOptions.Singleline);

                // if there is a matching end block
                if (end.Success)
                {
                    // Remove the end and start now if required
                    if (useBlock)
                    {
                        // remove the end tag first otherwise the indexes wont match up
                        template = template.Remove(end.Index + end.Length - name.Length, name.Length);

                        // now remove the start tag
                        template = template.Remove(end.Index, startTag.Length);
                    }
                    else
                    {
                        // This removes everything between and including the tasg
                        template = template.Remove(end.Index, end.Length);
                    }
                }
                else
                {
                    logger.Info("ProcessBlock: End NOT found - " + name);
                }
            }
            else
            {
                logger.Debug("ProcessBlock: Exiting, no valid start tag found");
                logger.Info("ProcessBlock: Start NOT found - " + startTag);
            }
        }


        private void ProcessStaticTags(ref string sTemplateString)
		{
			string parameter;
			string sparam;

			parameter = @"(?<parameter>[A-Za-z0-9\-_]+)";
			sparam = string.Empty;

			MatchCollection SearchQueryOnBlockStart = Regex.Matches(sTemplateString, @"##SearchQueryBlock.Start##");
			// ProcessBlock searches the current text by the tag's value and not by m.Index, so the
			// indexes going stale after earlier edits does no harm. Repeated identical tags are
			// each handled at their first remaining occurrence.
			foreach (Match m in SearchQueryOnBlockStart)
			{
                ProcessBlock(ref sTemplateString, m, _sSearchQuery != null && _sSearchQuery.Length > 0);
			}

			MatchCollection SearchQueryOffBlockStart = Regex.Matches(sTemplateString, @"##SearchQueryBlock.Not.Start##");
			foreach (Match m in SearchQueryOffBlockStart)
			{
                ProcessBlock(ref sTemplateString, m, _sSearchQuery == null || _sSearchQuery.Length == 0);
			}

			MatchCollection mcBlockStart = Regex.Matches(sTemplateString, @"##ParamBlock." + parameter + ".Start##");
			foreach (Match m in mcBlockStart)
			{
				sparam = m.Groups["parameter"].Value;
				// A parameter counts as present when its key was sent, even with an empty value.
				ProcessBlock(ref sTemplateString, m, ArrayUtils.IndexOfString(_cParameters.AllKeys, sparam) > -1);
			}

			MatchCollection mcNotBlockStart = Regex.Matches(sTemplateString, @"##ParamBlock.Not." + parameter + ".Start##");
			foreach (Match m in mcNotBlockStart)
			{
				sparam = m.Groups["parameter"].Value;
				ProcessBlock(ref sTemplateString,m, ArrayUtils.IndexOfString(_cParameters.AllKeys, sparam) <= -1);
			}

			MatchCollection SearchQueryTags = Regex.Matches(sTemplateString, @"##SearchQuery##");
			foreach (Match m in SearchQueryTags)
			{
				if (_sSearchQuery != null && _sSearchQuery.Length > 0)
				{
					// Replace swaps every copy at once, so later matches with the same text find
					// nothing more to change.
					sTemplateString = sTemplateString.Replace(m.Value, HttpUtility.HtmlEncode(_sSearchQuery));
					logger.Debug("ProcessStaticTags: SearchQuery found");
				}
				else
				{
					sTemplateString = sTemplateString.Replace(m.Value, "");
					logger.Debug("ProcessStaticTags: SearchQuery NOT found");
				}
			}

			MatchCollection ParamTags = Regex.Matches(sTemplateString, @"##Param." + parameter + "##");
			foreach (Match m in ParamTags)
			{
				sparam = m.Groups["parameter"].Value;
				try
				{
					// A parameter that was not sent is null here, and ToString throws. The catch
					// removes the tag instead.
					sTemplateString = sTemplateString.Replace(m.Value, HttpUtility.HtmlEncode(_cParameters[sparam].ToString()));
					logger.Debug("ProcessStaticTags: Parameter found - " + sparam);
				}
				catch (Exception ex)
				{
					sTemplateString = sTemplateString.Replace(m.Value, "");
					logger.Info("ProcessStaticTags: Parameter NOT found - " + sparam);
					logger.Debug(m.Value + " caused an error", ex);
				}
			}

        }

		private void ProcessHeaders(ref string sTemplateString)
		{
            string strPattern = @"##Header\.(?<tagname>[^#]*?)##"; // Stand alone ## but not ##

            // Get all known headers
            List<string> headers = new List<string>(HttpContext.Current.Request.Headers.AllKeys); // Sooo badly pattened collection
            
            // Read all searched for possible headers
            Regex re = new Regex(strPattern, RegexOptions.Singleline);
            foreach (Match m in re.Matches(sTemplateString))
            {
                // List.Contains compares case-sensitively, so the tag name must match the header
                // name as the request lists it.
                if (headers.Contains(m.Groups["tagname"].Value))
                {
                    sTemplateString = sTemplateString.Replace(m.Value, HttpUtility.HtmlEncode(HttpContext.Current.Request.Headers[m.Groups["tagname"].Value]));
                }
                else
                {
                    sTemplateString = sTemplateString.Replace(m.Value, "");
                }
            }	
		}

		private void ProcessServerVariables(ref string sTemplateString)
		{
			string strPattern = @"##ServerVariable\.(?<tagname>[^#]*?)##"; // Stand alone ## but not ##

            // Get all known server variable
            List<string> variables = new List<string>(HttpContext.Current.Request.ServerVariables.AllKeys); // Sooo badly pattened collection

			// Read all searched for possible server variables
			Regex re = new Regex(strPattern, RegexOptions.Singleline);
			foreach (Match m in re.Matches(sTemplateString))
			{
				// As with headers, the variable name must match its case in ServerVariables.
				if (variables.Contains(m.Groups["tagname"].Value))
				{
					sTemplateString = sTemplateString.Replace(m.Value, HttpUtility.HtmlEncode(HttpContext.Current.Request.ServerVariables[m.Groups["tagname"].Value]));
				}
				else
				{
					sTemplateString = sTemplateString.Replace(m.Value, "");
				}
			}		
		}

		private string ProcessParameterTags(ref string sRecordSetString)
		{
			string sparampattern;
			string[] sparams;
			string sparam;
			string stype;
			string param;
			int iparamno;
			string sResult;
			
			//Allow alphanumeric and underscore and space, e.g. 'with.parameter.owner_type'
			sparampattern = @"##WithParameter.(?<parameter>(?<!##DataShare.*)([A-Za-z0-9\-_ ]+|\^.+?\^))(::)?(?<type>[A-Za-z0-9\-_]*)##";

			MatchCollection mcParams = Regex.Matches(sRecordSetString, sparampattern, RegexOptions.Singleline);
			sparams = new String[mcParams.Count];

			sResult = string.Empty;
			iparamno = 0;
			stype = string.Empty;

			foreach (Match m in mcParams)
			{
				stype = m.Groups["type"].Value;
				sparam = m.Groups["parameter"].Value;

				//Get inline parameters
				Match mInline = Regex.Match(sparam, @"^\^(?<value>.*)\^$");
				if (mInline.Success)
				{
					// An inline ^value^ is used directly. Apostrophes are doubled in both
					// branches, so O'Neil becomes 'O''Neil', and a "::int" suffix makes it
					// 'O''Neil'::int.
					param = mInline.Groups["value"].Value.Replace("'", "''");
					logger.Debug("ProcessParameterTags: WithParameter value found - " + sparam);
				}
				else
				{
					logger.Debug("ProcessParameterTags: WithParameter parameter found - " + sparam);
					param = _cParameters.Get(sparam);
					if (param != null)
					{
						param = param.Replace("'", "''");
					}
				}

				if (param == null)
				{
					// A parameter that was not sent becomes an empty quoted string, so the value
					// count still matches the number of tags.
					sparams[iparamno] = "''";
					logger.Info("ProcessParameterTags: WithParameter no value for parameter " + iparamno.ToString());
				}
				else
				{
					if (stype.Length > 0)
					{
						param = @"'" + param + @"'::" + stype;
					}
					else
					{
						param = @"'" + param + @"'";
					}

					sparams[iparamno] = param;
					logger.Debug("ProcessParameterTags: WithParameter parameter " + iparamno.ToString() + " is " + param);
				}
				
				iparamno++;
				//Remove the repetition tag
				sRecordSetString = sRecordSetString.Replace(m.Value, "");

			}

			return String.Join(",",sparams);
		}

		private void ProcessLimitTags(ref string sTemplateString, ref int iRecordsPerPage, ref int iMaxRecords, ref int iPageNo)
		{
		    string limitrecspattern = @"##LimitRecs.(?<limitRecs>[0-9]+)##";
		    string pagerecspattern = @"##PageRecs.(?<pageRecs>[0-9]+)##"; // Stand alone ## but not ##

			// Page 0 is treated as the first page.
			if (iPageNo == 0)
				iPageNo = 1;

			//Get from Limit tag in editor
			Match mlimit = Regex.Match(sTemplateString, limitrecspattern);
			if(mlimit.Success)
			{
				// The digits are not range checked. A value above int.MaxValue throws
				// OverflowException, which ProcessRepeater reports with its generic message.
				iMaxRecords = Convert.ToInt32(mlimit.Groups["limitRecs"].Value);
				sTemplateString = sTemplateString.Replace(mlimit.Value, "");
			}

			//Get from PageRecs tag in editor
			Match mpage = Regex.Match(sTemplateString, pagerecspattern);
			if(mpage.Success)
			{
				iRecordsPerPage = Convert.ToInt32(mpage.Groups["pageRecs"].Value);
				sTemplateString = sTemplateString.Replace(mpage.Value, "");
			}
		}

		private void CheckFilterValidity(string filter)
		{
			// Continue only whenm we have a filter to check
			if (string.IsNullOrEmpty(filter))
			{
				return;
			}

			// Regular expression to split conditions joins
			// This splits a filter condition into tokens using AND/OR/,
			Regex re = new Regex(@"(?<=\^)(?:\s*(and|or|,)\s*)(?=\^)", RegexOptions.IgnoreCase);
			List<string> condition = new List<string>(re.Split(filter));

			// Regular expression for to allow only legal subconditions
			// This allows a string like ^low^='belway' or ^low3^=2
			Regex subReExact = new Regex(@"^(\^[a-z0-9_]+\^)\s?\=\s?('[^']{0,}'|\d*\.?\d+)\^?$", RegexOptions.IgnoreCase);

			// Look at all tokens in the filter, it's either a join or a subcondition
			foreach (string token in condition)
			{
				if (!token.Equals("and", StringComparison.OrdinalIgnoreCase) &&
					!token.Equals("or", StringComparison.OrdinalIgnoreCase) &&
					!token.Equals(",") &&
					!subReExact.Match(token.Trim()).Success)
				{
					logger.ErrorFormat("Invalid token supplied in filter: {0}", token);
					throw new ArgumentException("Invalid token supplied in filter", filter);
				}
			}
		}

		private string ProcessFilterTags(ref string sTemplateString)
		{
			string filterpattern;
			string filterexpressions;
			string filterexpression;

			filterpattern = @"##Filter.(?<filterexpression>[A-Za-z0-9\-_.^=' ]+)##";
			filterexpressions = string.Empty;

			MatchCollection mcFilters = Regex.Matches(sTemplateString, filterpattern);
			foreach (Match m in mcFilters)
			{
				filterexpression = m.Groups["filterexpression"].Value;
				// Each template filter is closed with "^," so that CheckFilterValidity can split
				// between two carets. For two tags the result is "^a^='x'^,^b^=2^" once the last
				// comma is trimmed.
				filterexpressions += filterexpression + @"^,";
				sTemplateString = sTemplateString.Replace(m.Value, "");
				logger.Debug("ProcessFilterTags: Filter tag found : " + filterexpressions);
			}

			filterexpressions = filterexpressions.TrimEnd(new char[] {','});

			// Check the validity of the filter string
			CheckFilterValidity(filterexpressions);

			return filterexpressions;
		}

		private void ProcessOrderByTags(ref string sTemplateString, ref string sOrderBy, ref bool bAscDesc, string sRequestOrderBy)
		{
            string orderbypattern = @"##OrderBy.(?<orderbyexpression>[A-Za-z0-9\-_,]+).(?<ascdesc>ASCENDING|DESCENDING)##";

            // Search for an orderby in the template first
            Match m = Regex.Match(sTemplateString, orderbypattern);
            if (m.Success)
            {
                sOrderBy = m.Groups["orderbyexpression"].ToString();
                bAscDesc = m.Groups["ascdesc"].ToString() == "ASCENDING";

                // Remove the tag so it doesnt appear
                sTemplateString = sTemplateString.Replace(m.ToString(), "");
            }

            // If the querystring had an orderby, then override with the quesrystring
            if (sRequestOrderBy != string.Empty)
            {
                string[] sOrderByParams = sRequestOrderBy.Split(':');
                // If no order specified (either ascending/descending) then use default
                if (sOrderByParams.Length == 0)
                {
                    sOrderBy = sRequestOrderBy;
                    bAscDesc = false;
                }
                else
                {
                    sOrderBy = sOrderByParams[0];
                    // A request order with no ":" keeps the direction taken from the template tag,
                    // or the default of ascending.
                    if (sOrderByParams.Length == 2)
                    {
                        bAscDesc = sOrderByParams[1] == "ASCENDING";
                    }
                }
            }
        }


        private void ProcessFormTags(ref string sTemplateString)
		{
			string sResultsFormForwardPattern;
			string sDestinationForm;
			string sPageTag;
			
			//Can we get from the query string?
			int iPageRecs = 0;
			int iMaxRecords;

			int iPosBeforeCloseBracket;
			int iOffset = 0;
			
			bool bUseExistingParams = false;
			bool bUseSearch = false;

			string template = string.Empty;
			string requestType = string.Empty;
			
			string orderby = string.Empty;

			try
			{
				// The options after the form name are each optional but must appear in this order:
				// PAGERECS, LIMITRECS, USESEARCH, ORDERBY.
				sResultsFormForwardPattern = @"##SearchResultsForm.(?<destinationform>[A-Za-z0-9\-_]+){1}(.PAGERECS=(?<pagerecs>[0-9]+))?(.LIMITRECS=(?<maxrecords>[0-9]+))?(.USESEARCH=(?<usesearch>TRUE|FALSE))?(.ORDERBY=(?<orderby>[A-Za-z0-9\-_,]+:(ASCENDING|DESCENDING)))?##";

				foreach (Match m in Regex.Matches(sTemplateString, sResultsFormForwardPattern))
				{
					//Get destination page i.e. the template to use to render the next page
					template = _sURL;

					// Test if its a resubmit. Get the current template, pageno and records per page
					if (m.Groups["destinationform"].Value.StartsWith("RESUBMIT", StringComparison.Ordinal))
					{
						sDestinationForm = Path.GetFileName(_sTemplateFileName);
						if (m.Groups["destinationform"].Value != "RESUBMITNOPARAMS")
						{
							bUseExistingParams = true;
						}
						iPageRecs = _iRecordsPerPage;
						iMaxRecords = _iMaxRecords;
						bUseSearch = _bUseSearch;
						orderby = _sOrderBy;
					}
					else
					{
						sDestinationForm = m.Groups["destinationform"].Value + ".tmplt";
						iPageRecs = 0;
						iMaxRecords = 0;
						bUseSearch = false;
						orderby = string.Empty;
					}

					//Get from SearchResultsForms tag in editor
					iPageRecs = m.Groups["pagerecs"].Value != string.Empty ? Convert.ToInt32(m.Groups["pagerecs"].Value) : iPageRecs;
					iMaxRecords = m.Groups["maxrecords"].Value != string.Empty ? Convert.ToInt32(m.Groups["maxrecords"].Value) : iMaxRecords;
					bUseSearch = m.Groups["usesearch"].Value != string.Empty ? m.Groups["usesearch"].Value == @"TRUE" : bUseSearch;
					orderby = m.Groups["orderby"].Value != string.Empty ? m.Groups["orderby"].Value : orderby;
					
					int iStart = m.Index + iOffset;
					int iLengthBefore = sTemplateString.Length;
					sTemplateString = sTemplateString.Remove(iStart, m.Length).Insert(iStart, template);
					// The hidden fields go just after the first '>' following the tag, which
					// closes the form's opening element. If no '>' follows, IndexOf gives -1 and
					// the fields are inserted at position 0.
					iPosBeforeCloseBracket = sTemplateString.IndexOf('>', iStart) + 1;
					sTemplateString = sTemplateString.Insert(iPosBeforeCloseBracket, CreateHiddenFields(iPageRecs, 1, iMaxRecords, sDestinationForm, @"parseTemplate", bUseSearch, orderby, bUseExistingParams, _backGUID));
					// The matches were collected from the template before any edit, so iOffset
					// adds up how far earlier replacements have moved later text. For example, a
					// 40-character tag replaced by a 30-character URL plus 200 characters of
					// hidden fields moves every later match by 190.
					iOffset += sTemplateString.Length - iLengthBefore;
					logger.Debug("ProcessFormTags: Found form tag - template = " + sDestinationForm);
				}
			}
			catch (Exception ex)
			{
				// A form tag failure blanks the template and throws a generic message, which
				// Render shows through the error block.
				sTemplateString = string.Empty;
				logger.Error("Failure Proccessing form tags", ex);
				throw new Exception("A problem has ocurred processing form tags, Please check template.");
			}
		}

		private void ProcessRecordSet(ref string sTemplate)
		{
			string startpattern;
            string sStartTag;
            string sDataSource;

			int iPageTotal = 0;

			startpattern = @"##DataShare.(?<datasource>[A-Za-z0-9\-._ ]+).RecordSetStart##";
			iPageTotal = 0;

			logger.Debug("ProcessRecordSet Start");

			//While more record sets keep looping
			while (Regex.Matches(sTemplate, startpattern).Count > 0 && iPageTotal < _iMaxIterations)
			{
				iPageTotal++;

				Match mStart = Regex.Matches(sTemplate, startpattern)[0];
				//If a match
				if (mStart.Success)
				{
					logger.Debug("Found start tag " + mStart.ToString());
					string starttagsource = mStart.Groups["datasource"].Value;
					sStartTag = mStart.ToString();

					string endpattern = @"##DataShare." + starttagsource + ".RecordSetEnd##";
					Match mEnd = Regex.Match(sTemplate, endpattern);

					//If there is a matching end & end comes after start
					if (mEnd.Success && mStart.Index < mEnd.Index)
					{
						logger.Debug("Found end tag " + mEnd.ToString());
                        sDataSource = starttagsource;
						sStartTag = mStart.ToString();
						// If there is a datasource set i.e. not ##therecorsetendtag
						if (!string.IsNullOrEmpty(sDataSource))
						{
							ProcessRepeater(sStartTag, mEnd.ToString(), sDataSource, ref sTemplate);
						}
					}
				}
			}
			logger.Debug("ProcessRecordSet End");
		}

		private void ProcessRepeater(string sStartTag, string sEndTag, string sDataSource, ref string sTemplate)
		{
			string sRepeaterTemplate = string.Empty;
			string sMainTable = string.Empty;
			string sSubTable = string.Empty;
			string sFilter = string.Empty;
			string sOrderBy = string.Empty;
			bool bAscDesc = true;

			DataTable dt = null;

			logger.Debug("ProcessRepeater Start");

			int istart;
			int iend;
			int istartlength;
			int ilength;
		    int itotal;

			iShareDataSet iisds = new iShareDataSet();

			try
			{
				// Get the markup to repeat from the template
				// using the finds the index of the source string
				istart = sTemplate.IndexOf(sStartTag);
				int iendtagindex = sTemplate.IndexOf(sEndTag);
				// Now find the start and the end
				istartlength = istart;
				ilength = iendtagindex - (istart + sStartTag.Length);
				// Hence retrieve the repeater template contained with the start's and end tag
				sRepeaterTemplate = sTemplate.Substring(istartlength + sStartTag.Length, ilength);

				sFilter = ProcessFilterTags(ref sRepeaterTemplate);

				if (!string.IsNullOrEmpty(_sFilter))
				{
					if (sFilter != string.Empty && sFilter.Length > 0)
					{
						sFilter = "," + sFilter;
					}

					// The request filter comes first, then the template filters after a comma. For
					// example, "^c^=1" and "^a^='x'^" give "^c^=1,^a^='x'^". An empty template
					// filter leaves the request filter alone.
					sFilter = _sFilter + sFilter;
				}
				ProcessOrderByTags(ref sRepeaterTemplate, ref sOrderBy, ref bAscDesc, _sOrderBy);
				//Look for the ##Limit.x## and ##PageRecords.y## tags
				//And process them (overiding anything from call if true)
				ProcessLimitTags(ref sRepeaterTemplate, ref _iRecordsPerPage, ref _iMaxRecords, ref _iPageNo);
				if (_bUseSearch)
				{
					iisds = DataShareClient.Active.Search(sDataSource, sFilter, sOrderBy, bAscDesc, _iPageNo, _iRecordsPerPage);
					itotal = Convert.ToInt32(iisds[0].RawTableContent.ExtendedProperties["Total"]);
					bool exactMatch = (bool)iisds[0].RawTableContent.ExtendedProperties["ExactMatch"];
					logger.Debug("Lucene datasource found");
				}
				else
				{
					// A page size of 0 selects page 1, 100 records per page and at most 100000
					// records. These are fields, so the pagination and form tags later on use the
					// same values.
					if (_iRecordsPerPage == 0)
					{
						_iPageNo = 1;
						_iRecordsPerPage = 100;
						_iMaxRecords = 100000;
					}
					#region ordinaryfilter

					// A name with a dot is a lookup; only the part before the first dot is
					// queried.
					if (sDataSource.IndexOf('.') == -1)
					{
						logger.Debug("Ordinary datasource found");

						//If we are processing in ordinary mode as opposed to search mode
						//check we dont have WithParameter statements in the data portion

						string pval = ProcessParameterTags(ref sRepeaterTemplate);
						if (pval.Length > 0)
						{
							// Append parameters as a list of parameter names
							sFilter = sFilter + @"~!!!~" + pval;
						}

						logger.DebugFormat(@"Filtering Query:
												DataSource: {0}
												Filter: {1}
												Order By: {2}
												Direction: {3}
												Page No: {4}
												Records Per Page: {5}
												Flatten: {6}", sDataSource, sFilter
														, sOrderBy, bAscDesc, _iPageNo, _iRecordsPerPage, _bFlatten);

						iisds = DataShareClient.Active.FilterQuery(sDataSource, sFilter, sOrderBy, bAscDesc, _iPageNo, _iRecordsPerPage, _bFlatten);
						
					}
					#endregion
					#region lookupfilter
					else
					{
						logger.Debug("Lookup datasource found");

						// Strip the special parameter datasource.pagetotal the main table is the first part
						sMainTable = sDataSource.Split('.')[0];

						logger.DebugFormat(@"Filtering Query:
												Main Table: {0}
												Filter: {1}
												Order By: {2}
												Direction: {3}
												Page No: {4}
												Records Per Page: {5}
												Flatten: {6}", 
													sMainTable, 
													sFilter, 
													sOrderBy, 
													bAscDesc, 
													_iPageNo,
													_iRecordsPerPage, 
													_bFlatten);

						iisds = DataShareClient.Active.FilterQuery(sMainTable, sFilter, sOrderBy, bAscDesc, _iPageNo, _iRecordsPerPage, _bFlatten);

					}
					#endregion
				}

				dt = new DataTable();
			
				itotal = 0;
		    
				//Ensure no  error! If error then we get an error and exit project.
				if (iisds != null)
				{
					// The service result is expected to hold at least one table, and the first one
					// carries the error and total properties.
					PropertyCollection ep = iisds[0].RawTableContent.ExtendedProperties;
					string errorMsg = (string) ep["ErrorMessage"];
					if (!String.IsNullOrEmpty(errorMsg))
					{
						string subMsg = (string) ep["ErrorDescription"];
						string msg = String.IsNullOrEmpty(subMsg) ? errorMsg : subMsg;
						Exception e1 = new Exception(String.Format("Problem encountered loading data: {0}. Please wait a while and try again.", msg));
						throw new Exception("return", e1);
					}

					itotal = Convert.ToInt32(iisds[0].RawTableContent.ExtendedProperties["Total"]);
				
                    logger.DebugFormat("{0} records returned from the dataset", itotal);

					dt = GetDataTable(sDataSource, iisds);
				}
				else
				{
                    string msg = String.Format("The dataset is null. Invalid datasource '{0}'?", sDataSource);
					logger.Debug(msg);
                    throw new NullReferenceException(msg);
				}

				//Remove the processed template from the whole template
				sTemplate = sTemplate.Remove(istart, ilength + sStartTag.Length + sEndTag.Length);
				//Insert the filled repeater template
				sTemplate = sTemplate.Insert(istart, CreateReplacement(dt, sRepeaterTemplate));
				//Bind up the page navigation tags
				ProcessPageNav(itotal, _iRecordsPerPage, _iMaxRecords, ref sTemplate, _bUseSearch);
			}
			catch (Exception ex)
			{
				iisds = null;
				dt = null;
				logger.Error("Failure in Repeater", ex);
				// Errors reported by the data service are wrapped in an exception whose message is
				// "return", so their inner exception, carrying the readable service message, is
				// rethrown. Any other failure, including the null-dataset case, is replaced with a
				// generic message.
				throw ex.Message == "return" ? ex.InnerException : new Exception("A problem has occurred when retrieving data. Please wait a while and try again.");
			}
			
			logger.Debug("ProcessRepeater End");
		}


		private string CreateReplacement(DataTable dt, string sReplacementString)
		{
			StringBuilder sbReturn = new StringBuilder();

			string sRowString = string.Empty;

			bool bRenderLink = false;
			// Links are only built when the markup holds at least one HTMLFieldLink tag.
			if (Regex.Matches(sReplacementString, "##HTMLFieldLink").Count > 0)
			{
				bRenderLink = true;
			}

			logger.Debug("CreateReplacement");

			// With no rows, only the text inside the no-rows message tags is returned, and the
			// repeated markup is dropped. Otherwise the message is removed and the markup is
			// repeated once per row.
			if (dt.Rows.Count == 0)
			{
				return ProcessNoRows(sReplacementString);
			}
			else
			{
				RemoveNoRowsMessage(ref sReplacementString);
				foreach (DataRow row in dt.Rows)
				{
					sRowString = sReplacementString;
					foreach (DataColumn column in dt.Columns)
					{
						// DBNull converts to an empty string, so null columns count as empty for
						// FieldBlock and FieldBlock.Not.
						string columnValue = row[column.ColumnName].ToString();

						// Strip out any FieldBlock tag if the columns text value is empty
						foreach (Match m in Regex.Matches(sRowString, "##FieldBlock." + column.ColumnName + ".Start##")) 
						{
							ProcessBlock(ref sRowString, m, columnValue != null && columnValue.Length > 0);
						}

						// Strip out any FieldBlock tag if the columns text value is not empty
                        foreach (Match m in Regex.Matches(sRowString, "##FieldBlock.Not." + column.ColumnName + ".Start##"))
						{
							ProcessBlock(ref sRowString, m, columnValue == null || columnValue.Length <= 0);
						}

						sRowString = sRowString.Replace("##Field." + column.ColumnName + "##", columnValue);
						logger.Debug("Replacing Column tag with data" + column.ColumnName);
						if (bRenderLink)
						{
							sRowString = ProcessLink(sRowString, column.ColumnName, row[column.ColumnName].ToString());
						}
					}
					sbReturn.Append(sRowString);
				}
			}
			return sbReturn.ToString();
		}
		
		private void ProcessPageNav(int totalNumRecords, int recordsPerPage, int maxRecords, ref string sTemplate, bool useSearch)
		{
			int numpages = 0;
			int iPageTotal = 0;
			
			string pageNavRecordStartStr = "##PageNavRecordStart##";
			string pageNavRecordEndStr = "##PageNavRecordEnd##";

			// Without Singleline, each button's start and end tags must be on the same line.
			string firstPageButton = @"##FirstPageButtonStart##(?<innertext>.*)##FirstPageButtonEnd##";
			string lastPageButton = @"##LastPageButtonStart##(?<innertext>.*)##LastPageButtonEnd##";
			string previousPageButton = @"##PrevPageButtonStart##(?<innertext>.*)##PrevPageButtonEnd##";
			string nextPageButton = @"##NextPageButtonStart##(?<innertext>.*)##NextPageButtonEnd##";

			string repStr = string.Empty;
			bool endFound = false;
			StringBuilder pageNavSB;

			string usesearch = (useSearch) ? @"&useSearch=true" : "";
			string orderby = !string.IsNullOrEmpty(_sOrderBy) ? "&order=" + _sOrderBy : "";

			//Set numpages
			numpages = 0;
			// Zero records per page or zero records leaves numpages at 0. The page number loop
			// then writes nothing and all buttons are removed.
			if (recordsPerPage != 0)
			{
				if ((totalNumRecords != 0))
				{
					//bound by max records
					if ((totalNumRecords > maxRecords) && (maxRecords != 0))
					{
						totalNumRecords = maxRecords;
					}

					// Ceiling division, after capping the total at maxRecords when that is
					// non-zero. For example, 250 records at 100 per page gives 3 pages; with
					// maxrecords 120 it gives 2.
					numpages = (int)((totalNumRecords + recordsPerPage - 1) / recordsPerPage);
				}
			}
			
			//Page numbers start
			while (Regex.Matches(sTemplate, pageNavRecordStartStr).Count > 0 && iPageTotal < _iMaxIterations)
			{
				iPageTotal++;

				Match mStart = Regex.Matches(sTemplate, pageNavRecordStartStr)[0];
				logger.Debug("ProcessPageNavRecords:Found start tag " + mStart.ToString());

				bool startFound = true;

				Match mEnd = Regex.Match(sTemplate, pageNavRecordEndStr);
				//If there is a matching end & end comes after start
				if (mEnd.Success && mStart.Index < mEnd.Index)
				{
					endFound = true;
					logger.Debug("ProcessPageNavRecord:Found end tag " + mEnd.ToString());
				}

				if (startFound && endFound)
				{
					repStr = GetReplacementString(pageNavRecordStartStr, pageNavRecordEndStr, sTemplate);
					pageNavSB = new StringBuilder();
					string strPageNo = string.Empty;
					string pageURL = string.Empty;
					for (int i = 1; i <= numpages; ++i)
					{
						// The current page is plain text; every other page is a link.
						if (i == _iPageNo)
						{
							strPageNo = "<span>" + i + "</span>";
						}
						else
						{
							// ##CurrentPageURL## is left in the link as written. Every link
							// repeats the filter, page size, search flag, order, limits and :PARAM
							// values.
							strPageNo = @"<a href=""##CurrentPageURL##?requesttype=parsetemplate&template=" + Path.GetFileName(_sTemplateFileName) +
									@"&filter=" + HttpUtility.UrlEncode(_sFilter) +
									@"&pagerecs=" + recordsPerPage +
									usesearch + orderby +
									@"&pageno=" + i +
									@"&maxrecords=" + maxRecords +
									@"&basepage=" + _sBasePage;

							foreach (string key in _cParameters.Keys)
							{
								strPageNo += @"&" + key + ":PARAM=" + HttpUtility.UrlEncode(_cParameters[key]);
							}

							if (!string.IsNullOrEmpty(_backGUID)) // Add the backGUID if found
							{ 
								strPageNo += "&history=" + HttpUtility.UrlEncode(_backGUID);
							}

							strPageNo += @""">" + i + "</a>";
						}

						pageNavSB.Append(repStr.Replace("##PageNo##", strPageNo));
					}

					// The removed length is the start tag, the inner text and the end tag. This
					// holds only when GetReplacementString and mEnd both refer to the first end
					// tag, which must follow the start.
					sTemplate = sTemplate.Remove(mStart.Index, repStr.Length + mStart.Length + mEnd.Length);
					sTemplate = sTemplate.Insert(mStart.Index, pageNavSB.ToString());
				}
				endFound = false;
			}

			// First button
			foreach (Match m in Regex.Matches(sTemplate, firstPageButton))
			{
				string sInside = m.Groups["innertext"].ToString();
				// A button shows only when there is more than one page. On the page it would point
				// to, its text appears without a link.
				if (numpages > 1)
				{
					if (_iPageNo != 1)
					{
						string furl = GeneratePageURL("##CurrentPageURL##", recordsPerPage, 1, maxRecords);
						sTemplate = sTemplate.Replace(m.ToString(), @"<a href=""" + furl + @""">" + sInside + @"</a>");
					}
					else
					{
						sTemplate = sTemplate.Replace(m.ToString(), sInside ?? "");
					}
				}
				else
				{
					sTemplate = sTemplate.Replace(m.ToString(), "");
				}
			}

			// Next button
			foreach (Match m in Regex.Matches(sTemplate, nextPageButton))
			{
				string sInside = m.Groups["innertext"].ToString();

				if (numpages > 1)
				{
					if (_iPageNo < numpages)
					{
						string npurl = GeneratePageURL("##CurrentPageURL##", recordsPerPage, _iPageNo+1, maxRecords);
						sTemplate = sTemplate.Replace(m.ToString(), @"<a href=""" + npurl + @""">" + sInside + @"</a>");
					}
					else
					{
						sTemplate = sTemplate.Replace(m.ToString(), sInside ?? "");
					}
				}
				else
				{
					sTemplate = sTemplate.Replace(m.ToString(), "");
				}


			}

			// Previous button
			foreach (Match m in Regex.Matches(sTemplate, previousPageButton))
			{
				string sInside = m.Groups["innertext"].ToString();

				if (numpages > 1)
				{
					if (_iPageNo > 1)
					{
						string ppurl = GeneratePageURL("##CurrentPageURL##", recordsPerPage, _iPageNo-1, maxRecords);
						sTemplate = sTemplate.Replace(m.ToString(), @"<a href=""" + ppurl + @""">" + sInside + @"</a>");
					}
					else
					{
						sTemplate = sTemplate.Replace(m.ToString(), sInside ?? "");
					}
				}
				else
				{
					sTemplate = sTemplate.Replace(m.ToString(), "");
				}	
			}

			// Last button
			foreach (Match m in Regex.Matches(sTemplate, lastPageButton))
			{
				string sInside = m.Groups["innertext"].ToString();

				if (numpages > 1)
				{
					if (_iPageNo != numpages)
					{
						string lurl = GeneratePageURL("##CurrentPageURL##", recordsPerPage, numpages, maxRecords);
						sTemplate = sTemplate.Replace(m.ToString(), @"<a href=""" + lurl + @""">" + sInside + @"</a>");
					}
					else
					{
						sTemplate = sTemplate.Replace(m.ToString(), sInside ?? "");
					}
				}
				else
				{
					sTemplate = sTemplate.Replace(m.ToString(), "");
				}	
			}
		}

		private string ProcessNoRows(string sInput)
		{
			string noRowsStartStr = "##NoRowsMessageStart##";
			string noRowsEndStr = "##NoRowsMessageEnd##";
			string returnString = string.Empty;

			int strStart = 0;
			int strEnd = 0;

			strStart = (sInput.ToLower().IndexOf(noRowsStartStr.ToLower()) + (noRowsStartStr.Length));
			strEnd = (sInput.ToLower().IndexOf(noRowsEndStr.ToLower()));

			if (strStart > 0 & strEnd > 0)
			{
				// Only the text between the two tags is returned; the tags and everything outside
				// them are dropped.
				returnString = sInput.Substring(strStart, strEnd - strStart);
			}

			return returnString;
		}

		private void RemoveNoRowsMessage(ref string sInput)
		{
			string noRowsStartStr = "##NoRowsMessageStart##";
			string noRowsEndStr = "##NoRowsMessageEnd##";

			int strStart = 0;
			int strEnd = 0;

			strStart = sInput.ToLower().IndexOf(noRowsStartStr.ToLower());
			strEnd = sInput.ToLower().IndexOf(noRowsEndStr.ToLower());
			if (strStart > 0 & strEnd > 0)
			{
				// The message, both tags included, is taken out of the row markup.
				sInput = sInput.Remove(strStart, strEnd + (noRowsEndStr.Length) - strStart);
			}
		}

		private string GeneratePageURL(int iRecordsPerPage, int iPageNo, int iMaxRecords)
		{
			return GeneratePageURL(_sURL, iRecordsPerPage, iPageNo, iMaxRecords);
		}

		private string GeneratePageURL(string url, int iRecordsPerPage, int iPageNo, int iMaxRecords)
		{
			string usesearch = _bUseSearch ? @"&useSearch=true" : "";
			string orderby = !string.IsNullOrEmpty(_sOrderBy) ? "&order=" + _sOrderBy : "";
			
			string fUrl = url + @"?requesttype=parsetemplate&template=" +
				Path.GetFileName(_sTemplateFileName) +
				@"&filter=" + HttpUtility.UrlEncode(_sFilter) +
				@"&pagerecs=" + iRecordsPerPage +
				usesearch + orderby +
				@"&pageno=" + (iPageNo) +
				@"&maxrecords=" + iMaxRecords +
				@"&basepage=" + _sBasePage;

			foreach (string key in _cParameters.Keys)
			{
				fUrl += @"&" + key + ":PARAM=" + HttpUtility.UrlEncode(_cParameters[key]);
			}

			return fUrl;
		}

		private string ProcessLink(string sRowString, string sColumnName, string sReplacementValue)
		{
			string sPattern = @"##HTMLFieldLink.(?<columnname>[A-Za-z0-9\-_]+)." +
										"(?<pagename>[A-Za-z0-9\\-_]+)." +
										@"(?<queryfieldname>[A-Za-z0-9\-_.]+)##";

			string sReturn = sRowString;

			StringBuilder link = null;

			foreach (Match m in Regex.Matches(sRowString, sPattern))
			{
				if (m.Groups["columnname"].Value == sColumnName)
				{
					link = new StringBuilder(_sURL + "?requesttype=parsetemplate&");
					// The clicked value becomes an exact-match filter, ^field^='value', with
					// apostrophes doubled before URL encoding.
					link.Append("template=" + m.Groups["pagename"].Value + ".tmplt&basepage=" + _sBasePage + "&Filter=^" + m.Groups["queryfieldname"].Value + "^='" + HttpUtility.UrlEncode(StringUtils.DoubleUpApostrophes(sReplacementValue)) + @"'");

					if (!string.IsNullOrEmpty(_backGUID)) // Add the backGUID if found
					{ 
						link.Append("&history=" + HttpUtility.UrlEncode(_backGUID));
					}

					sReturn = sReturn.Replace(m.Value, link.ToString());
				}
			}
			return sReturn;
		}

		private DataTable GetDataTable(string Name, iShareDataSet isds)
		{
			DataTable dt = null;
			logger.Debug("GetDataTable " + Name);
			foreach (iShareDataTable isdt in isds)
			{
				dt = isdt.RawTableContent;
				// If no table has this name, the loop ends on the last table in the set. An empty
				// set returns null.
				if (dt.TableName == Name)
				{
					break;
				}
			}
			return dt;
		}

		private string GetReplacementString(string startTag, string endTag, string source)
		{
			// The first occurrence of each tag is used, and the end tag must come after the start
			// tag.
			int istart = source.IndexOf(startTag);
			int iend = source.IndexOf(endTag);
			int istartlength = istart;
			int ilength = iend - (istart + startTag.Length);
			return source.Substring(istartlength + startTag.Length, ilength);
		}

		private string CreateHiddenFields(int iPageRecs, int iPageNo, int iMaxRecords, string sTemplate, string sRequestType, bool bUseSearch, string sOrderBy, bool bUseExistingParams, string backGUID)
		{
			// pageno, pagerecs, maxrecords, template, usesearch, order

			string sFormat = "<input type='hidden' name='{0}' value='{1}'></input>";
			StringBuilder sbReturn = new StringBuilder();

			// Page number to start forms off at
			sbReturn.AppendFormat(sFormat, "pageno", 1);
			// No of records in one page
			sbReturn.AppendFormat(sFormat, "pagerecs", iPageRecs);
			// Maximum number of records as in Government Guidelines
			sbReturn.AppendFormat(sFormat, "maxrecords", iMaxRecords);
			// Next template
			sbReturn.AppendFormat(sFormat, "template", sTemplate);
			// Rendering method
			sbReturn.AppendFormat(sFormat, "requestType", sRequestType);
			// HistoryID
			sbReturn.AppendFormat(sFormat, "history", HttpUtility.HtmlEncode(backGUID));

			if (bUseSearch)
			{
				sbReturn.AppendFormat(sFormat, "usesearch", "true");
			}

			if (sOrderBy.Length > 0)
			{
				sbReturn.AppendFormat(sFormat, "order", sOrderBy);
			}

			if (bUseExistingParams)
			{
				foreach (string key in _cParameters)
				{
					sbReturn.AppendFormat(sFormat, HttpUtility.HtmlEncode(key + ":PARAM"), HttpUtility.HtmlEncode(_cParameters[key]));
				}
			}

			return sbReturn.ToString();
		}

        private void ProcessAnyErrorMessage(string sError, ref string sTemplate)
		{
			string errorStart = @"##ErrorMessageStart##";
			string errorEnd = @"##ErrorMessageEnd##";
			string errorStr = @"##ErrorMessage##";

			string repStr = string.Empty;
			string errorStrReturn = string.Empty;

			int iPageTotal = 0;

			bool endFound = false;
			bool startFound = false;
			bool blockReplaced = false;

			// Same cap as the page navigation loop: a start tag without a matching end is never
			// removed.
			while (Regex.Matches(sTemplate, errorStart).Count > 0 && iPageTotal < _iMaxIterations)
			{
				iPageTotal++;
				Match mStart = Regex.Matches(sTemplate, errorStart)[0];

				logger.Debug("ErrorMessage:Found start tag " + mStart.ToString());
				startFound = true;

				Match mEnd = Regex.Match(sTemplate, errorEnd);
				//If there is a matching end & end comes after start
				if (mEnd.Success && mStart.Index < mEnd.Index)
				{
					endFound = true;
					logger.Debug("ProcessPageNavRecord:Found end tag " + mEnd.ToString());
				}

				if (startFound && endFound)
				{
					repStr = GetReplacementString(errorStart, errorEnd, sTemplate);

					// The error block text is kept only when there is an error.
					if (sError.Length > 0)
					{
						errorStrReturn += repStr.Replace(errorStr, sError);
					}
					sTemplate = sTemplate.Remove(mStart.Index, repStr.Length + mStart.Length + mEnd.Length);
					blockReplaced = true;
				}
				endFound = false;
			}

			if (sError.Length > 0)
			{
				if (blockReplaced)
				{
					// On error with at least one error block present, the whole page becomes only
					// the filled error blocks. Without a block it becomes the bare error text.
					// With no error the blocks have already been removed and the page is kept.
					sTemplate = errorStrReturn;
				}
				else
				{
					sTemplate = sError;
				}
			}
		}
		#endregion
	}
}
