using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data.OleDb;


using Obridor.Graphics.Core;
using Obridor.Shared.Core;
using log4net;

namespace Obridor.iShareData.Lib
{
	public class iShareDataChart
	{
		private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");

		/// <summary>
		/// These fields keep their values between DoChart calls, so a reused instance starts from
		/// the previous call's settings.
		/// </summary>
		private string   sChartName   = String.Empty;
		private string   sChosen      = String.Empty;
		private string   sFilter      = String.Empty;
		private string   sSelected    = String.Empty;
		private string   sDataSource  = String.Empty;
		private string   sGraphType   = String.Empty;
		private string   sXfield      = String.Empty;
		private string   sTitle       = String.Empty;
		private string   sSize        = String.Empty;
		private string   sResponseString = String.Empty;
		private string   sPicUrl        = String.Empty;

		private string[] saSelectionOut;
		/// <summary>
		/// The default step is 10. A "ystep" parameter above 50 is reset to 0, while a step taken
		/// from a chart definition is not capped.
		/// </summary>
		private uint     yStep = 10;
		private int      iWidth;
		private int      iHeight;
		private bool     bShowLegend;
		private bool     bShowTitle;
		private bool     bShowGrid = true;
		private bool     bNoBorder;
		private bool     bSimplify;
		private float    fFontSize;
		private double   dblBandMin;
		private double   dblBandMax;
		private Color    clr = Color.Blue;

		private MemoryStream msChart;
		private DataSet      dsResult;
		private iShareDataSource      isdDS;
 

		public iShareDataChart()
		{}


		///<summary>
		/// The Params are nameuvalue pairs in a String Array, in the form
        ///<example overrides="false" lang="cs">
        ///string s = "chartname=IwlbByArea\t";
        ///s = s + "datasource=OperationalData/Asset\t";
        ///s = s + "chosen=^AREA^ = '" + cbCounty.Text + "' \t";
        ///s = s + "xfield=AREA_NAME\t";
        ///s = s + "filter=any filter as defined in iShareDataSources\t";
        ///s = s + "selected=^COUNT^\t";
        ///s = s + "type=graph\t";
        ///s = s + "colour=red\t";
        ///s = s + "title=any title you want\t";
        ///</example>
		///</summary>
		public string DoChart(ref bool bNeedStream, string[] saParams, ref byte[] retByte)
		{
			// Chart-definition defaults are loaded first and explicit parameters second, so
			// parameters override the definition. An empty return with bNeedStream true means
			// retByte holds the image.
			string sErrorString = String.Empty;
			bNeedStream = false;
			fnDebugging(saParams);
			if (!fnGetDataSourceChartName(saParams, ref sErrorString)) // We have params so need Data source name
				sResponseString = sErrorString;
			else if (!fnFetchParameters(saParams)) // Get the display parameters if applicable
				sResponseString = "ERROR 10051: Fetching the parameters";
			else if (((dsResult = fnGetData(sDataSource, sFilter, sChosen, out saSelectionOut, sXfield, true)) == null) || (saSelectionOut == null))
				sResponseString = "ERROR 10052: No data for graphing";
			else
			{ 
				int iSelectCount = saSelectionOut.Length;
              
				if (iSelectCount > 0)
				{
					msChart = fnBuildGraphic(dsResult, iSelectCount, saSelectionOut);

					if (msChart != null)
					{
						retByte = msChart.ToArray();
						bNeedStream = true;
					}
				}
				// This error also covers a lookup that produced no tables, as well as a chart
				// stream that came back null.
				if (!bNeedStream)
					sResponseString = "ERROR 10053: Drawing graph drawing";
			}

			return sResponseString;
		}
		
		private bool fnFetchParameters(string[] saParams)
		{
			bool   bRetVal   = true;
			string sParName  = string.Empty;
			string sParValue = string.Empty;

			try
			{
				foreach (string sParam in saParams)
				{
					// The name is the text before the first '='. The value is the parameter with
					// every "name=" occurrence removed, so "title=a=b" gives "a=b".
					sParName = sParam.Split('=')[0];
					sParValue = sParam.Replace(sParName + "=", "");
				
					switch (sParName.ToLower())
					{
						case "type":
							sGraphType = sParValue;
							break;
						case "chosen":
							sChosen = sParValue;
							break;
						case "xfield":
							sXfield = sParValue;
							break;
						case "selected":
							sSelected = sParValue;
							break;
						case "ystep":
							// A negative or non-numeric value throws here, and the whole parameter
							// fetch then reports failure.
							yStep = uint.Parse(sParValue);
							if (yStep > 50)
								yStep = 0;
							break;
						case "colour":
							// An unknown colour name gives ARGB 0, so hex is tried next.
							// "FFFF0000" is opaque red, but a six-digit value such as "FF0000"
							// leaves alpha at 0. Anything still 0 falls back to blue.
							clr = Color.FromName(sParValue);
							int iArgb;
							if (clr.ToArgb() == 0 && int.TryParse(sParValue, System.Globalization.NumberStyles.HexNumber, null, out iArgb))
								clr = Color.FromArgb(iArgb);
							if (clr.ToArgb() == 0)
								clr = Color.Blue;
							break;
						case "showtitle":
							if (sParValue.ToLower() == "true")
								bShowTitle = true;
							else if (sParValue.ToLower() == "false")
								bShowTitle = false;
							break;
						case "showlegend":
							if (sParValue.ToLower() == "true")
								bShowLegend = true;
							else if (sParValue.ToLower() == "false")
								bShowLegend = false;
							break;
						case "filter":
							sFilter = sParValue;
							break;
						case "title":
							sTitle = sParValue;
							break;
						case "size":
							int iXpos = sParValue.IndexOf("|");
							// The size is "width|height", e.g. "400|300". A missing '|' makes
							// Substring throw, which fails the fetch.
							iWidth = int.Parse(sParValue.Substring(0,iXpos));
							iHeight = int.Parse(sParValue.Substring(iXpos+1));
							break;
						case "bandmin":
							dblBandMin = double.Parse(sParValue);
							break;
						case "bandmax":
							dblBandMax = double.Parse(sParValue);
							break;
						case "pic":
							sPicUrl = sParValue;
							break;
						case "noborder":
							if (sParValue.ToLower() == "true")
								bNoBorder = true;
							else if (sParValue.ToLower() == "false")
								bNoBorder = false;
							break;
						case "axisfontsize":
							fFontSize = Convert.ToSingle(sParValue);
							break;
						case "simplify":
							// Values other than "true" or "false" leave the current setting
							// unchanged.
							if (sParValue.ToLower() == "true")
								bSimplify = true;
							if (sParValue.ToLower() == "false")
								bSimplify = false;
							break;
						case "showgrid":
							if (sParValue.ToLower() == "true")
								bShowGrid = true;
							if (sParValue.ToLower() == "false")
								bShowGrid = false;
							break;
						default:
							break;
					}
				}
			}
			catch (Exception e)
			{
				logger.Error("Fetching the parameters", e);
				bRetVal = false;
			}
			return bRetVal;

		}

		private DataSet fnGetData(string sName, string sFilter, string sChosen, out string[] saNHoodsOut, string orderBy, bool bSingle)
        {
            // This is computed before bSingle can be cleared below. A call made with true keeps a
            // page size of 1 even when several IDs are listed.
            int query1 = (bSingle) ? 1 : 0;
			DataSet dsResult = new DataSet();
			string  sTableName = string.Empty;
			string[] saTemp    = null;
			string[] saTestIDs = null;
            Obridor.Shared.Core.ArrayUtils utils = new Obridor.Shared.Core.ArrayUtils();

			// Without an active client, the result is an empty DataSet and a null ID list, which
			// DoChart reports as "no data".
			if (DataShareClient.Active != null )
			{
				if (isdDS == null)
				{
					DataTable dtEmpty = new DataTable(sName);
					dsResult.Tables.Add(dtEmpty);
				}
				else
				{
					try
					{
                        // chosen is read as "^FIELD^id1,id2", with each id optionally
                        // single-quoted. "^AREA^'North','South'" gives field AREA with ids North
                        // and South, and filter parts like "^AREA^= 'North'^".
                        saTemp = sChosen.Trim('^').Split('^');
						string[] saTestIDs1 = saTemp[1].Split(',');
                        if (saTestIDs1.Length > 1)
                            bSingle = false;
                        foreach (string saTestID in saTestIDs1)
                        {
                            string saTestIDstr = saTestID;
                            if (saTestID.StartsWith("'") && saTestID.EndsWith("'"))
                                saTestIDstr = saTestID.Substring(1, saTestID.Length - 2);
                            // Embedded single quotes are doubled so the id stays one quoted
                            // literal.
                            string sFilterPart = ("^" + saTemp[0] + "^= '" + saTestIDstr.Replace("'", "''") + "'^");
						
						    if (sFilter == "")
							    sTableName = sFilterPart;
						    else
							    sTableName = sFilter + "," + sFilterPart;

						    iShareDataSet iResult = DataShareClient.Active.FilterQuery(sName, sTableName, orderBy, true,0,query1);
						
						    // IDs that return no rows are skipped. saTestIDs and the tables stay
						    // in step, and each table is named after its id, which becomes the
						    // series label when plotting.
						    if (iResult.Count > 0)
						    {
							    saTestIDs = (string[]) utils.ExpandArray(saTestIDs, saTestIDstr);
							    DataTable dtFilter = iResult[0].RawTableContent.Copy();
							    dtFilter.TableName = saTestIDs[saTestIDs.Length-1];
							    dsResult.Tables.Add(dtFilter);
						    }

                        // With bSingle still set, only the first id is queried.
                        if (bSingle)
                            break;
                        }
					}
					catch(Exception ex)
					{
                        logger.Error("fnGetData", ex);
						// Any failure nulls both outputs, so DoChart reports "no data".
						saNHoodsOut = null;
						dsResult = null;
						return dsResult;
					}
				}
 			}

			saNHoodsOut = saTestIDs;

			return dsResult;
		}
		
		private MemoryStream fnBuildGraphic(DataSet dsResult, int iSelectCount, string[] saHeadings)
		{
			int    x = 0;
			string[] saSelectItems = null;

			DataTable dtFilter = null;
			ZedGraphUtils cuMyZedChart = new ZedGraphUtils();
            try
			{
				if (iWidth > 0)
					cuMyZedChart.Width  = iWidth;

				if (iHeight > 0)
					cuMyZedChart.Height = iHeight;

				// selected is trimmed of '^' and split on commas, e.g. "^COUNT,TOTAL^" gives COUNT
				// and TOTAL. One line in colour clr is plotted per table per non-empty column.
				sSelected = sSelected.Trim('^');
				if (bShowTitle)
				{
					cuMyZedChart.Title	     = sTitle;
					cuMyZedChart.XAxisTitle  = sXfield;
					cuMyZedChart.YAxisTitle  = sSelected;
				}
				else
				{
					cuMyZedChart.XAxisTitle = string.Empty;
					cuMyZedChart.YAxisTitle = string.Empty;
				}

				saSelectItems = sSelected.Split(',');

				// The title is cleared here and set again in fnGraphOtherOptions only when
				// bShowTitle is true. ShowGrid is likewise replaced there by bShowGrid.
				cuMyZedChart.Title        = string.Empty;
				cuMyZedChart.BackColor    = Color.White;
				cuMyZedChart.ShowLegend   = bShowLegend;
				cuMyZedChart.ShowGrid     = true;

				double dblMinBand = dblBandMin;
				double dblMaxBand = dblBandMax;

				cuMyZedChart.ClearChart();

				for (;x < iSelectCount; x++)
				{
					dtFilter = dsResult.Tables[x];
					foreach (string sCol in saSelectItems)
					{    
						if (sCol.Length > 0)        
							cuMyZedChart.AddLinePlot(ref dtFilter, dtFilter.TableName,
                                sXfield, sCol, clr, false, sGraphType,
								dblMinBand, dblMaxBand, 1, false, yStep, sPicUrl);
 					}
				}

				fnGraphOtherOptions(cuMyZedChart);

				cuMyZedChart.RefreshChart( sGraphType);
			}
			catch(Exception ex)
			{
                logger.Error("fnGraphData", ex);
				return null;
			}
			// A null stream here becomes error 10053 in DoChart.
			return cuMyZedChart.ChartStream;
		}

		private void fnGraphOtherOptions(	ZedGraphUtils cuMyZedChart)
		{
			if (bShowTitle)
				cuMyZedChart.Title  = sTitle;

			if (bNoBorder)
				cuMyZedChart.ShowBorder = false;

			if (fFontSize > 0)
			{ 
				cuMyZedChart.XAxisFontSize = fFontSize;
				cuMyZedChart.YAxisFontSize = fFontSize;
			}

			if (bSimplify)
				cuMyZedChart.SimplifyXAxis();

			cuMyZedChart.ShowGrid = bShowGrid;
		}

		private void fnDebugging(string[] saParams)
		{
			logger.Debug("Chart Parameters Start");
			foreach (string sParam in saParams)
			{
				logger.Debug("Parameter: " + sParam);
			}
			logger.Debug("Chart Parameters End");
		}

		/// <summary>
		/// A data source is required and a chart name is optional. Scanning stops once both are
		/// seen, so a repeated key seen before that point overwrites the earlier value.
		/// </summary>
		private bool fnGetDataSourceChartName(string[] saParams, ref string sErrorString)
		{
			bool   bDataSrcDefined = false;
			bool   bChartDefined   = false;
			bool   bReturn         = false;
			
			sErrorString = "ERROR 10054: No DataSource supplied";

			foreach (string sParam in saParams)
			{
				string[] saFir = sParam.Split('=');
				if (saFir[0].ToLower() == "chartname")
				{
					sChartName = sParam.Replace(saFir[0] + "=", "");
					bChartDefined = true;
				}
				else if (saFir[0].ToLower() == "datasource")
				{
					sDataSource = sParam.Replace(saFir[0] + "=", "");
					bDataSrcDefined = true;
					bReturn = true;
				}
				if (bDataSrcDefined && bChartDefined)
					break;
			}

			if (bChartDefined)
				logger.Debug("ChartName: " + sChartName);
			else
				logger.Debug("No ChartName supplied");

			if (!bDataSrcDefined)
				logger.Debug("No DataSource supplied");
			else
			{
				logger.Debug("DataSource: " + sDataSource);

				isdDS = (DataShareClient.Active != null) ? DataShareClient.Active.GetDataSource(sDataSource) : null;
				if (isdDS == null)
				{
					// An unresolvable data source fails the call even if a chart name was given.
					bReturn = false;
					sErrorString = "ERROR 10055: DataSource invalid";
				}
				else if (bChartDefined)
				{
					// A chart name not found in the definitions keeps the current defaults and
					// still returns success.
					ViewChartDefinition vchart = isdDS.viewCharts[sChartName];

					if (vchart != null)
					{ 
						try
						{
							sGraphType = vchart.Type;
							sChosen    = vchart.Chosen;
							sXfield    = vchart.XField;
							sSelected  = vchart.Selected;
							sFilter    = vchart.Filter;
							sTitle     = vchart.Title;
							sPicUrl    = vchart.Pic;
							
							clr        = Color.FromName(vchart.Colour);
							int iArgb;
							if (clr.ToArgb() == 0 && int.TryParse(vchart.Colour, System.Globalization.NumberStyles.HexNumber, null, out iArgb))
								clr = Color.FromArgb(iArgb);
							if (clr.ToArgb() == 0)
								clr = Color.Blue;
							if (vchart.YStep.Length > 0)
								yStep      = uint.Parse(vchart.YStep);

							// Convert.ToBoolean accepts only "true"/"false" in any case. Any other
							// text throws and gives error 10056, along with any value already set
							// by that point.
							if (vchart.ShowTitle.Length > 0) 
								bShowTitle = Convert.ToBoolean(vchart.ShowTitle);

							if (vchart.ShowLegend.Length > 0) 
								bShowLegend= Convert.ToBoolean(vchart.ShowLegend);

							if (vchart.Size.Length > 0)
							{
								int iPos = vchart.Size.IndexOf("|");
								iWidth   = int.Parse(vchart.Size.Substring(0,iPos));
								iHeight  = int.Parse(vchart.Size.Substring(iPos+1));
							}

							if (vchart.BandMin.Length > 0)
								dblBandMin = Convert.ToDouble(vchart.BandMin);

							if (vchart.BandMax.Length > 0)
								dblBandMax = Convert.ToDouble(vchart.BandMax);

							if (vchart.NoBorder.Length > 0)
								bNoBorder  = Convert.ToBoolean(vchart.NoBorder);

							if (vchart.AxisFontSize.Length > 0)
								fFontSize  = Convert.ToSingle(vchart.AxisFontSize);

							if (vchart.Simplify.Length > 0)
								bSimplify  = Convert.ToBoolean(vchart.Simplify);

							if (vchart.ShowGrid.Length > 0)
								bShowGrid = Convert.ToBoolean(vchart.ShowGrid);
						}
						catch (Exception e)
						{							
							logger.Error("Converting chart view values", e);
							bReturn = false;
							sErrorString = "ERROR 10056: Default conversion failure";
						}
					}
				}
			}
			return bReturn;
		}
	}
}
