/*
 * Wraps the GDAL command-line tools ogr2ogr and ogrinfo. Public fields describe a source, a
 * destination and options, and BuildOgrString turns them into an argument string. Ogr2Ogr runs
 * that string, writing MapInfo and shapefile output to temporary files that ogrinfo checks before
 * they are rotated into place beside a _lastUpdate copy. Every tool run goes through RunACommand
 * or runOgrCommand, which capture stdout and stderr, classify stderr lines against the ErrorConfig
 * clauses and leave the outcome in the shared _bCmdError, bCmdWarning, LastRunningOutput and
 * LastError members, so callers read those straight after the call they care about. GetLayerInfo
 * and GetFieldsInfo parse map files and ogrinfo summaries into layer and field lists.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Threading;

namespace Obridor.Shared.Core
{
  /// <summary>
  /// Runs the OGR command line tools (ogr2ogr, ogrinfo) and checks their output.
  /// </summary>
  public class OgrUtils
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Obridor.Shared.Core");

    /// <summary>
    /// Folder holding ogr2ogr and ogrinfo. RunACommand combines it directly with the program name,
    /// while runOgrCommand and CheckOgrCommands resolve a non-rooted value against the folder of
    /// the executing assembly.
    /// </summary>
    public string OgrPath { get; set; }

    /// <summary>
    /// Filled only when a run ends in error or warning and not cleared by a clean run, so it may
    /// describe an earlier command.
    /// </summary>
    public BaseErrorDefinition LastError;
    /// <summary>
    /// Reset at the start of each run and set when stderr holds a line that no ignore or warning
    /// clause covers; RunACommand also sets it when the executable is missing or the run throws.
    /// </summary>
    private bool _bCmdError = false;
    /// <summary>
    /// Set when every remaining stderr line of the last run matched a warning clause; after
    /// RunACommand it is never true together with _bCmdError.
    /// </summary>
    public bool bCmdWarning { get; private set; }
    /// <summary>
    /// Folder searched for shptree, which OutputShapefile runs only if the executable exists there.
    /// </summary>
    public string ShptreeDir { get; set; }
    /// <summary>
    /// Holds the last run's stdout only when that run errored or warned, otherwise empty;
    /// Ogr2OgrTest re-checks it after a trial copy.
    /// </summary>
    public string LastRunningOutput { get; set; } = string.Empty;
    public string SourceType = "";
    public string SourceConnection = "";
    public string SourceName = "";
    public string DestFormat = "";
    public string DestConnection = "";
    public string DestName = "";
    /// <summary>
    /// GetLayerInfo appends to this list and nothing in this class clears it, so repeated calls on
    /// one instance accumulate layers.
    /// </summary>
    public LayerInfoCollection LayerInfoList = new LayerInfoCollection();
    public string SQLStatement = "";
    public string WhereStatement = "";
    /// <summary>
    /// Added to the ogr2ogr arguments as raw text, so it must already be a complete option;
    /// ForceGeometry, by contrast, is quoted and prefixed with -nlt.
    /// </summary>
    public string ProjectionBNG = "";
    public string ForceGeometry = "";
    public string NewLayerName = "";
    /// <summary>
    /// Appended unquoted to every ogr2ogr command; Ogr2OgrTest temporarily extends it and restores
    /// it afterwards.
    /// </summary>
    public string AdditionalParams = "";
    public string SDTInputFileEncoding = "";
    /// <summary>
    /// When non-empty, this is passed to child processes as GDAL_DATA and ProjLib as PROJ_LIB;
    /// GdalCore is appended to the child's PATH, but only by RunACommand.
    /// </summary>
    public string GDalData = string.Empty;
    public string ProjLib = string.Empty;
    public string GdalCore = string.Empty;

    /// <summary>
    /// With a destination that is not file-based this adds -lco LAUNDER=NO, asking the driver not
    /// to rewrite layer and field names.
    /// </summary>
    public bool PreserveCase = true; // 2.2
    public bool Overwrite = true;  // 2.2
    public bool SkipFailures = false;// 2.2
    /// <summary>
    /// These flags decide whether BuildOgrString adds the layer creation options used for non-file
    /// destinations.
    /// </summary>
    public bool SourceIsFileBased = false; //2.2
    public bool DestIsFileBased = false; //2.2
    /// <summary>
    /// Path of the clause file handed to CheckError to classify each stderr line.
    /// </summary>
    public string ErrorConfig = string.Empty;
    /// <summary>
    /// Inserted verbatim into the ogr2ogr arguments, so like ProjectionBNG it must hold full option
    /// text.
    /// </summary>
    public string GeometryColumnName = string.Empty;

    /// <summary>
    /// Leaves OgrPath unset; it must be assigned before any tool is run.
    /// </summary>
    public OgrUtils()
    {
      LastError = new(); // BaseErrorDefinition
    }

    public OgrUtils(string ogrPath)
    {
      LastError = new(); // BaseErrorDefinition
      OgrPath = ogrPath;
    }

    
    /// <summary>
    /// Makes a MapInfo table in two passes. The prepared command writes to &lt;base&gt;_tmp2, then
    /// a second ogr2ogr converts that into &lt;base&gt;_tmp3 as MapInfo File. ogrinfo must accept
    /// _tmp3 before the current table becomes &lt;base&gt;_lastUpdate and _tmp3 takes its place.
    /// For example, DestName C:\out\roads.tab gives base C:\out\roads, first output
    /// C:\out\roads_tmp2.tab and final C:\out\roads.tab. Returns false at the first failed step,
    /// leaving the existing table in place.
    /// </summary>
    private bool OutputMapinfo(string ogrStr, string destName)
    {
      bool bSuccess = true;
      string[] arExtensions = {"tab", "dat", "id", "ind", "map"};
      // DestName must contain a dot, otherwise LastIndexOf gives -1 and Substring throws, which
      // Ogr2Ogr catches as a failure.
      string tmpOut = $"{destName}_tmp2{DestName.Substring(DestName.LastIndexOf("."))}";
      string tmpOut2 = $"{destName}_tmp3{DestName.Substring(DestName.LastIndexOf("."))}";
      // Leftovers from an earlier run are removed so the checks below cannot see stale files.
      DeleteFiles($"{destName}_tmp2", arExtensions);
      DeleteFiles($"{destName}_tmp3", arExtensions);

      // Swaps every occurrence of the destination text in the command for the temporary path;
      // BuildOgrString writes DestName inside quotes but otherwise unchanged unless it contains
      // quotes itself.
      ogrStr = ogrStr.Replace(DestName, tmpOut);
      string sResult = RunACommand(OgrPath, @"ogr2ogr.exe", ogrStr, true);
      if (IsErrored(sResult) || _bCmdError) { bSuccess = false; }
      if (bSuccess)
      {
        string tmp2 = tmpOut2;
        //  Have to put quotes around the filename if it contains any spaces
        if (tmpOut2.IndexOfAny(" ".ToCharArray()) > -1) { tmp2 = "\"" + tmpOut2 + "\""; }
        string tmp = tmpOut;
        //  Have to put quotes around the filename if it contains any spaces
        if (tmpOut.IndexOfAny(" ".ToCharArray()) > -1) { tmp = "\"" + tmpOut + "\""; }
        // ogr2ogr takes the destination before the source, so _tmp3 comes first and _tmp2 second.
        ogrStr = " -f \"MapInfo File\" " + tmp2 + " " + tmp;

        sResult = RunACommand(OgrPath, @"ogr2ogr.exe", ogrStr, true);

        if (IsErrored(sResult) || _bCmdError) { bSuccess = false; }
      }
      if (bSuccess)
      {
        string tmpTableName = destName + "_tmp3.tab";
        //  see if feature count is greater than 0
        if (File.Exists(tmpTableName))
        {
          string paramStr = "-al -summary \"" + tmpTableName + "\"";

          // Passes when ogrinfo runs without error and its summary contains the text Feature
          // Count: .
          if (OgrInfo(paramStr, "Feature Count: "))
          {
            // Old _lastUpdate files are deleted first because File.Move throws when the target
            // exists; then the live table is renamed aside and _tmp3 renamed into its place, one
            // extension at a time.
            DeleteFiles(destName + "_lastUpdate", arExtensions);
            DeleteFiles(destName + "_tmp2", arExtensions);
            RenameFiles(destName, destName + "_lastUpdate", arExtensions);
            RenameFiles(destName + "_tmp3", destName, arExtensions);
          }
          else { bSuccess = false; log.Error($"OgrInfo check of '{tmpTableName}' failed"); }
        }
        else { bSuccess = false; log.Error($"Failed to find '{tmpTableName}' file, the output of ogr2ogr.exe"); }
      }

      // Runs on success and failure alike; after a successful rotation _tmp3 no longer exists, so
      // only leftovers are deleted.
      DeleteFiles($"{destName}_tmp2", arExtensions);
      DeleteFiles($"{destName}_tmp3", arExtensions);
      return bSuccess;
    }

    /// <summary>
    /// Writes the shapefile straight to &lt;base&gt;_tmp3 and builds a spatial index for it when
    /// shptree is available. It then checks the file with ogrinfo and rotates it into place the
    /// same way as OutputMapinfo, keeping the previous files as &lt;base&gt;_lastUpdate.
    /// </summary>
    private bool OutputShapefile(string ogrStr, string destName)
    {
      bool bSuccess = true;

      string tmpOut2 = $"{destName}_tmp3{DestName.Substring(DestName.LastIndexOf("."))}";
      // The index extensions are listed so index files are moved and deleted along with the data
      // files.
      string[] arExtensions = { "shp", "dbf", "prj", "shx", "qix", "sbn", "sbx" };
      DeleteFiles($"{destName}_tmp3", arExtensions);

      ogrStr = ogrStr.Replace(DestName, tmpOut2);
      string sResult = RunACommand(OgrPath, @"ogr2ogr.exe", ogrStr, true);
      if (IsErrored(sResult) || _bCmdError) { bSuccess = false; }

      if (bSuccess)
      {
        //  Create Spatial index
        //  1. Save the spatial index information with shptree.exe

        if (File.Exists(MakePathedFileNameExe(ShptreeDir, @"shptree.exe")))
        {
          string tmp = @"""" + tmpOut2 + @"""";

          // The result of this run is not checked; the ogrinfo check below decides success, and
          // its run resets the shared flags.
          RunACommand(ShptreeDir, @"shptree.exe", tmp, false);
        }

        // The output is ok, so ...
        //  see if feature count is greater than 0
        string shpTableName = $"{destName}_tmp3.shp";
        if (File.Exists(shpTableName))
        {
          string paramStr = "-al -summary \"" + shpTableName + "\"";

          if (OgrInfo(paramStr, "Feature Count: "))
          {
            DeleteFiles($"{destName}_lastUpdate", arExtensions);
            RenameFiles(destName, $"{destName}_lastUpdate", arExtensions);
            RenameFiles($"{destName}_tmp3", destName, arExtensions);
          }
          else { bSuccess = false; log.Error($"OgrInfo check of '{shpTableName}' failed"); }
        }
        else { bSuccess = false; log.Error($"Failed to find '{destName}_tmp3.shp' file, the output of ogr2ogr.exe"); }
      }

      DeleteFiles($"{destName}_tmp3", arExtensions);
      return bSuccess;
    }


    /// <summary>
    /// Builds the argument string from the current fields and picks a path by a case-insensitive
    /// search of DestFormat. A format containing MAPINFO goes through OutputMapinfo and one
    /// containing ESRI SHAPEFILE through OutputShapefile; any other format gets a single ogr2ogr
    /// run. Exceptions are logged and turned into false.
    /// </summary>
    public bool Ogr2Ogr()
    {
      bool bSuccess = true;

      try
      {
        string ogrStr = BuildOgrString(false);

        //  remove the file extension 
        string destName = string.Empty;
        // A non-empty DestName without a dot makes Substring throw, and an empty one makes the
        // MapInfo and shapefile paths throw later; both end in the catch.
        if (DestName.Length > 0)
        { destName = DestName.Substring(0, DestName.LastIndexOf(".")); }

        if (DestFormat.ToUpper().IndexOf("MAPINFO") != -1)
        {
          log.Debug("MapInfo OGR2OGR");
          bSuccess = OutputMapinfo(ogrStr, destName);
        }
        else if (DestFormat.ToUpper().IndexOf("ESRI SHAPEFILE") != -1)
        {
          log.Debug("ShapeFile OGR2OGR");
          bSuccess = OutputShapefile(ogrStr, destName);
        }
        else // not shapefile or mapinfo
        {
          log.Debug("Generic OGR2OGR");
          string sResult = RunACommand(OgrPath, @"ogr2ogr.exe", ogrStr, true);
          if (IsErrored(sResult) || _bCmdError) { bSuccess = false; }
        }
      }
      catch (Exception theException)
      {
        string strErr = theException.ToString();
        log.Error(strErr);
        bSuccess = false;
      }
      return bSuccess;
    }


    /// <summary>
    /// Runs a trial copy into a throwaway destination with -fid 1: added, and succeeds only if
    /// ogrinfo then reports Feature Count: 1. PostgreSQL targets write the table _astuntemp over
    /// DestConnection and drop it afterwards, while file targets write &lt;base&gt;_tmp beside
    /// DestName. The destination fields it changes are put back before returning.
    /// </summary>
    public bool Ogr2OgrTest()
    {
      char[] space = " ".ToCharArray();
      bool result;
      if (DestFormat.ToUpper().Contains("POSTGRESQL"))
      {
        //  Saved original destination information
        string dataName = DestName;
        string dataLayer = NewLayerName;
        // Clearing DestName leaves the connection as the only destination argument, and forcing
        // Overwrite lets a leftover _astuntemp from an earlier trial be replaced.
        DestName = "";
        NewLayerName = "_astuntemp";
        string params1 = AdditionalParams;
        AdditionalParams = AdditionalParams + @" -fid 1: -lco overwrite:Yes";

        bool overwrite = Overwrite;
        Overwrite = true;

        result = Ogr2Ogr();

        if (result)
        {
          // Re-checks the stdout kept from the last run of the trial, which is non-empty only when
          // that run errored or warned.
          if (IsErrored(LastRunningOutput))
          {
            result = false;
          }
          else
          {
            string paramStr = "-al " + DestConnection + " _astuntemp";

            result = OgrInfo(paramStr, "Feature Count: 1");

            if (result)
            {
              // The drop goes through ogrinfo's -sql option, so success here means ogrinfo
              // reported no error.
              string sParam = DestConnection + " -sql \"Drop Table _astuntemp\"";
              result = PGExecuteCommand(sParam);
            }
          }
        }

        //  Restore original destination information
        AdditionalParams = params1;
        DestName = dataName;
        NewLayerName = dataLayer;
        Overwrite = overwrite;
      }
      else
      {
        //  remove the file extension 
        string tempDestName = DestName.Substring(0, DestName.LastIndexOf(".")) + @"_tmp";
        // For example, DestName C:\out\roads.shp gives tempDestName C:\out\roads_tmp and this path
        // C:\out\roads_tmp.shp; a DestName without a dot throws out of the method before any field
        // is changed.
        string tempDestNameWithExt = tempDestName + DestName.Substring(DestName.LastIndexOf("."));
        string dataName = DestName;
        DestName = tempDestNameWithExt;
        string params1 = AdditionalParams;
        AdditionalParams = AdditionalParams + " -fid 1:";

        result = Ogr2Ogr();

        if (result)
        {
          if (IsErrored(LastRunningOutput))
          {
            result = false;
          }
          else
          {
            //  see if feature count is greater than 0
            string paramStr;

            if (tempDestNameWithExt.IndexOfAny(space) > -1)
            {
              paramStr = "-al -summary \"" + tempDestNameWithExt + "\"";
            }
            else
            {
              paramStr = "-al -summary " + tempDestNameWithExt;
            }

            result = OgrInfo(paramStr, "Feature Count: 1");

            if (result)
            {
              // Ogr2Ogr rotated the trial output into <base>_tmp and may have saved an earlier
              // trial as <base>_tmp_lastUpdate, so both sets are removed, and only after the
              // feature check passed. The MapInfo test ignores case, while the shapefile test
              // matches ESRI ShapeFile exactly as written.
              if (DestFormat.ToUpper().IndexOf("MAPINFO FILE") != -1)
              {
                string[] extensions = { "tab", "dat", "id", "ind", "map" };
                DeleteFiles(tempDestName + "_lastUpdate", extensions);
                DeleteFiles(tempDestName, extensions);
              }
              else if (DestFormat.IndexOf("ESRI ShapeFile") != -1)
              {
                string[] extensions = { "shp", "dbf", "prj", "shx", "qix", "sbn", "sbx" };
                DeleteFiles(tempDestName + "_lastUpdate", extensions);
                DeleteFiles(tempDestName, extensions);
              }
            }
          }
        }

        //  Restore original destination info
        AdditionalParams = params1;
        // This branch did not change NewLayerName or Overwrite, so only these two fields are
        // restored.
        DestName = dataName;
      }

      return result;
    }


    /// <summary>
    /// Runs ogrinfo with the given text as its arguments, a connection plus -sql in Ogr2OgrTest,
    /// and returns false when stdout looks errored or stderr held an error line.
    /// </summary>
    public bool PGExecuteCommand(string sQuery)
    {
      bool retVal = true;

      string sResult = RunACommand(OgrPath, @"ogrinfo.exe", " " + sQuery, true);

      if (IsErrored(sResult) || _bCmdError) { retVal = false; }

      return retVal;
    }

    // Return ogrinfo results
    public string OgrInfoOutput(string paramStr)
    {
      // An errored run gives an empty string, the same as a tool that printed nothing.
      string sResult = RunACommand(OgrPath, @"ogrinfo.exe", " " + paramStr, true);

      if (IsErrored(sResult) || _bCmdError) { sResult = string.Empty; }

      return sResult;
    }

    /// <summary>
    /// True unless stdout contains failure, failed or error text or stderr held an unignored line;
    /// a missing executable also gives false through _bCmdError.
    /// </summary>
    public bool OgrInfo(string paramStr)
    {
      bool retVal = true;
      string result = RunACommand(OgrPath, @"ogrinfo.exe", " " + paramStr, true);

      if (IsErrored(result) || _bCmdError) { retVal = false; }
      return retVal;
    }



    /// <summary>
    /// Also requires expectedString in stdout; an empty expectedString matches at index 0, so then
    /// only the error checks count.
    /// </summary>
    public bool OgrInfo(string paramStr, string expectedString)
    {
      bool retVal = true;
      string result = RunACommand(OgrPath, @"ogrinfo.exe", " " + paramStr, true);


      if (IsErrored(result) || _bCmdError) { retVal = false; }
      if (result.IndexOf(expectedString) == -1) { retVal = false; }

      return retVal;
    }


    /// <summary>
    /// Runs ogrinfo through runOgrCommand and returns true only when there is some output, that
    /// output lacks sErrorString and stderr had no error line. An empty sErrorString matches at 0,
    /// so the result is then false; a missing executable gives empty output and false as well.
    /// </summary>
    public bool OgrInfoError(string paramStr, string sErrorString)
    {
      string result = runOgrCommand("ogrinfo.exe", " " + paramStr);

      int errStrPos = result.IndexOf(sErrorString);

      if ((result.Length > 0) && errStrPos == -1 && !_bCmdError) { return true; }

      return false;
    }

    /// <summary>
    /// Wraps a value in double quotes and escapes inner quotes with a backslash, so a"b becomes
    /// "a\"b".
    /// </summary>
    private string QuoteParameter(string param)
    {
      return string.Format(@"""{0}""", param.Replace(@"""", @"\"""));
    }

    /// <summary>
    /// Joins the options in a fixed order: general flags, -f, -sql, -where, raw projection and
    /// geometry text, AdditionalParams, destination connection and name, source connection and
    /// name, then -nln and -nlt. Names and statements are quoted, but connections and raw options
    /// go in as given, so callers quote those themselves. For example, file-based output with
    /// Overwrite, DestFormat ESRI Shapefile, DestName out.shp and SourceName in.tab gives
    /// -overwrite -f "ESRI Shapefile"  "out.shp" "in.tab"; the double space comes from an empty
    /// AdditionalParams.
    /// </summary>
    public string BuildOgrString(bool withOgrCommand)
    {
      var str = new System.Collections.Generic.List<string>();

      if (withOgrCommand)
      {
        str.Add(@"ogr2ogr.exe");
      }

      //***********************************************************

      if (!DestIsFileBased && PreserveCase)
      {
        str.Add(@"-lco LAUNDER=NO");
      }

      if (this.SkipFailures)
      {
        str.Add(@"-skipfailures");
      }

      if (Overwrite)
      {
        str.Add(@"-overwrite");
        // OVERWRITE=YES is only added for destinations that are not file-based; file output relies
        // on -overwrite alone.
        if (!DestIsFileBased)
        {
          str.Add(@"-lco OVERWRITE=YES");
        }
      }
      else
      {
        str.Add(@"-append");
      }

      //***********************************************************

      //  ogr2ogr.exe -f "MapInfo File" "c:\temp\bunkertest" "c:\temp\bunker_test.shp" -nln "mappath.bunker_test"
      //  output format e.g. "MapInfo File"
      if (DestFormat.Length > 0) { str.Add("-f " + QuoteParameter(DestFormat)); }

      //  sql select statement– e.g. "Select ATTR1, ATTR2 from src_layer where iso = 'CAN'"
      if (SQLStatement != "") { str.Add(@"-sql " + QuoteParameter(SQLStatement)); }

      if (WhereStatement != "")
      {
        str.Add(@"-where " + QuoteParameter(WhereStatement));
      }

      if (ProjectionBNG.Length > 0) { str.Add(ProjectionBNG); }

      if (GeometryColumnName.Length > 0) { str.Add(GeometryColumnName); }

      //  additional optional parameters to control what ogr2ogr
      //  can do.  Passed through as they are.
      str.Add(AdditionalParams);

      //  DestSet: output connection – e.g. "PG:host='myhost' password='mypassword'"
      if (DestConnection.Length > 0) { str.Add(DestConnection); }

      //  DestName:  output dataset name – e.g. "c:/temp/output/" or "PGLayer"
      if (DestName != "") { str.Add(QuoteParameter(DestName)); }

      //  SourceSet: source dataset connection {With postgres having the schema as the table name
      //  e.g. "PG:host='localhost' dbname='sourceDB' schema = 'schemaname'"}
      if (SourceConnection.Length > 0) { str.Add(SourceConnection); }

      //  SourceName:  source dataset name – e.g. "source.tab" or "table_name"
      if (SourceName.Length > 0) { str.Add(QuoteParameter(SourceName)); }

      //  -nln:  name of the destination dataset – e.g. "-nln PGLayer"
      if (NewLayerName.Length > 0) { str.Add(@"-nln " + QuoteParameter(NewLayerName)); }

      if (this.ForceGeometry.Length > 0) { str.Add(@"-nlt " + QuoteParameter(ForceGeometry)); }

      return string.Join(" ", str.ToArray());
    }

    /// <summary>
    /// Reads layer names and data paths from a MapExtreme XML or MapServer map file into
    /// LayerInfoList and returns that shared list, or null when the file does not exist. Parse
    /// errors are logged, and the list is returned with whatever was added before the failure.
    /// </summary>
    public LayerInfoCollection GetLayerInfo(string filename, bool mapextreme)
    {
      if (!File.Exists(filename)) { return null; }

      if (mapextreme)
      {
        try
        {
          log.Info($"Get ogr map info for MapExtreme map file: {filename}");

          XmlDocument xmlDoc = new XmlDocument();
          xmlDoc.Load(filename);
          string xmlText = xmlDoc.InnerXml;

          // The XML is sliced as text. After <MapDefinitionSet> (18 characters), the first
          // <MapDefinition tag is cut at its closing >, and the value after name=" (6 characters)
          // up to the next quote is taken.
          string tmpstr = xmlText.Substring(xmlText.IndexOf("<MapDefinitionSet>"));
          int index = tmpstr.IndexOf("<MapDefinitionSet>");
          tmpstr = tmpstr.Substring(index + 18);
          index = tmpstr.IndexOf("<MapDefinition");
          tmpstr = tmpstr.Substring(index);
          index = tmpstr.IndexOf(">");
          tmpstr = tmpstr.Substring(0, index);
          tmpstr = tmpstr.Substring(tmpstr.IndexOf("name=") + 6);
          string layerName = tmpstr.Substring(0, tmpstr.IndexOf('\"'));

          //  Get data source information
          index = xmlText.IndexOf("<DataSourceDefinitionSet>");
          // Keeps the text from <DataSourceDefinitionSet> up to, but not including, its closing
          // tag, which is added back inside a new <FieldInfo> root so the fragment parses as a
          // document of its own.
          int sIndex = xmlText.IndexOf("</DataSourceDefinitionSet>");
          xmlText = xmlText.Substring(index, sIndex - index);
          xmlText = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + "<FieldInfo>" + xmlText + "</DataSourceDefinitionSet></FieldInfo>";
          xmlDoc.LoadXml(xmlText);
          XmlElement xmlElement = xmlDoc.DocumentElement;

          XmlNodeList xmlNodeList = xmlElement.SelectNodes("/FieldInfo");
          // Each TABFileDataSourceDefinition gives one LayerInfo: DataSourceName becomes AliasName
          // and FileName becomes FullFilePath; other definition types are not read.
          XmlNodeList xmlNodeList1 = xmlElement.SelectNodes("DataSourceDefinitionSet")[0].SelectNodes("TABFileDataSourceDefinition");
          foreach (XmlNode myXmlNode1 in xmlNodeList1)
          {
            LayerInfo layerInfo = new LayerInfo();
            layerInfo.AliasName = myXmlNode1.SelectNodes("DataSourceName")[0].InnerText;
            layerInfo.FullFilePath = myXmlNode1.SelectNodes("FileName")[0].InnerText;
            LayerInfoList.Add(layerInfo);
          }

          log.Info($"{LayerInfoList.Count.ToString()} layers are found.");
        }
        catch (Exception ee)
        {
          string errInfo = ee.Message;
          log.Error($"Could not get information for map file: {filename}", ee);
        }
      }
      else // if (extreme)
      {
        // Mapserver
        try
        {
          log.Info($"Get ogr map info for MapServer map file: {filename}");

          FileInfo fi = new FileInfo(filename);
          // The char buffer is sized by the byte length, so any slots a multi-byte file does not
          // fill stay as '\0'.
          int numBytes = (int)fi.Length;
          char[] cContents = new char[numBytes];
          using (TextReader tr = fi.OpenText())
          {
            tr.Read(cContents, 0, numBytes);
          }
          string sContents = new string(cContents); //This is the file as chars...convert to  string.

          // Converting CRLF to LF lets every later value end at the next \n.
          if (sContents.IndexOf(Environment.NewLine) != -1)
          {
            sContents = sContents.Replace(Environment.NewLine, "\n");
          }

          // 10 is the length of "SHAPEPATH ". A file without it has an empty shape path.
          int shapePathIndex = sContents.IndexOf("SHAPEPATH ");
          string shapePath = string.Empty;
          // A line SHAPEPATH "data" gives data once the quotes are trimmed; without such a line,
          // relative DATA paths are combined with an empty path and stay as written.
          if (shapePathIndex != -1)
          {
            string tmpstr = sContents.Substring(shapePathIndex + 10);
            shapePath = tmpstr.Substring(0, tmpstr.IndexOf("\n"));
          }
          shapePath = shapePath.Trim('\r');
          shapePath = shapePath.Trim('\"');


          log.Info($"The 'SHAPEPATH' segment is: {shapePath}");


          int numLayers = 0;
          // Each pass cuts the text just past the next LAYER (five letters plus one following
          // character) and treats everything up to the following LAYER as that layer's block. The
          // search is case-sensitive and also matches LAYER inside longer words.
          while (sContents.IndexOf("LAYER") != -1)
          {
            log.Info("Get layer name and layer file path...");

            int startPos = sContents.IndexOf("LAYER");
            sContents = sContents.Substring(startPos + 6);
            string subStr = "";


            if (sContents.IndexOf("LAYER") == -1)
            {
              subStr = sContents;
            }
            else
            {
              subStr = sContents.Substring(0, sContents.IndexOf("LAYER"));
            }


            // NAME and DATA values run from 5 characters past the keyword, skipping it and one
            // separator, to the end of the line, and then lose surrounding spaces and quotes.
            int iname = subStr.IndexOf("NAME");
            string tmpstr1 = subStr.Substring(iname + 5);
            string layerName = tmpstr1.Substring(0, tmpstr1.IndexOf("\n"));
            layerName = layerName.Trim();
            layerName = layerName.Trim('\"');

            int idata = subStr.IndexOf("DATA");
            string tmpstr2 = string.Empty;
            string dbName = string.Empty;
            bool isConnection = false;

            // Without DATA, the CONNECTION value (11 characters including the space) is taken as
            // it is and flagged, so it is neither joined to SHAPEPATH nor has its slashes changed.
            if (idata == -1)
            {
              idata = subStr.IndexOf("CONNECTION ");
              if (idata != -1)
              {
                isConnection = true;
                tmpstr2 = subStr.Substring(idata + 11);
                dbName = tmpstr2.Substring(0, tmpstr2.IndexOf("\n"));
                dbName = dbName.Trim();
                dbName = dbName.Trim('\"');
              }
            }
            else
            {
              tmpstr2 = subStr.Substring(idata + 5);
              dbName = tmpstr2.Substring(0, tmpstr2.IndexOf("\n"));
              dbName = dbName.Trim('\"');
              dbName = dbName.Trim();
              // A DATA value without .shp gets it appended and is then joined to SHAPEPATH; on
              // Windows, SHAPEPATH data and DATA roads/main give data\roads\main.shp after the
              // slash replacement below.
              if (dbName.ToUpper().IndexOf(".SHP") == -1)
              {
                dbName = dbName + ".shp";
              }
            }

            if (dbName != "" && !isConnection)
            {
              dbName = Path.Combine(shapePath, dbName);
            }

            //  MapServer files originally used / instead of \ path
            //  characters. This means ogr2ogr under .NET may fail.
            //  e.g. in SDT to SDT, OnetoOne and OnetoMany transform actions
            if (!isConnection) { dbName = dbName.Replace("/", @"\"); }

            log.Info($"The layer 'NAME' segment is:\t{layerName}");
            log.Info($"The layer 'DATA' segment is:\t{dbName}");


            LayerInfo layerInfo = new LayerInfo();
            layerInfo.AliasName = layerName;
            layerInfo.FullFilePath = dbName;
            LayerInfoList.Add(layerInfo);

            numLayers++;
          }

          log.Info($"{LayerInfoList.Count.ToString()} layers are found.");
        }
        catch (Exception ee)
        {
          log.Error($"Could not get information for map file: {filename}", ee);
        }
      }
      return LayerInfoList;
    }

    ///<summary>
    /// Runs ogrinfo on a data file and returns a list of its fields
    ///</summary>
    public string[] GetFieldsInfo(string filename)
    {
      string[] fieldsInfo;
      try
      {
        log.Info($"Get field information for map file: {filename}");

        const string params0 = @"-al -summary ";
        string paramStr = params0 + "\"" + filename + "\"";
        string result = runOgrCommand("ogrinfo.exe", " " + paramStr);
        // Field lines follow the spatial reference in ogrinfo's summary, so parsing starts at
        // PROJCS or else GEOGCS; if neither appears, Substring(-1) throws and the catch returns an
        // empty array.
        int fieldInfoStart = result.IndexOf("PROJCS");
        if (fieldInfoStart == -1)
          fieldInfoStart = result.IndexOf("GEOGCS");
        string tmpstr = result.Substring(fieldInfoStart);
        // From the first newline after that point, the text is split on colons. Every part except
        // the last two gives one entry: the text after its last CRLF, which is the label just
        // before a colon, so a part ending \r\nname yields name. A single part makes the array
        // size negative, which also ends in the catch.
        string[] parts = tmpstr.Substring(tmpstr.IndexOf("\n")).Split(':');
        fieldsInfo = new string[parts.Length - 2];
        for (int i = 0; i < fieldsInfo.Length; i++)
        {
          fieldsInfo[i] = parts[i].Substring(parts[i].LastIndexOf("\r\n") + 2);
        }

        log.Info($"{fieldsInfo.Length.ToString()} fields are found.");
      }
      catch (Exception ee)
      {
        log.Error($"Could not get fields information for map file: {filename}", ee);
        fieldsInfo = new string[0];
      }

      return fieldsInfo;
    }

    ///<summary>
    /// Rename files with the same file name but different extensions
    ///</summary>
    private void RenameFiles(string sourceName, string destName, string[] extensions)
    {
      // Extensions without a source file are skipped; File.Move throws if a target already exists,
      // so callers delete old targets first.
      foreach (string item in extensions)
      {
        string tmpsourcename = $"{sourceName}.{item}";
        string tmpdestname = $"{destName}.{item}";
        if (File.Exists(tmpsourcename))
        {
          File.Move(tmpsourcename, tmpdestname);
        }
      }
    }

    ///<summary>
    /// Delete files with the same file name but different extensions
    ///</summary>
    private void DeleteFiles(string fileName, string[] extensions)
    {
      // Missing files are skipped, so this can be called on names that may not exist.
      foreach (string item in extensions)
      {
        string file = $"{fileName}.{item}";
        if (File.Exists(file))
        {
          File.Delete(file);
        }
      }
    }

    /// <summary>
    /// Unlike RunACommand, this reads stderr asynchronously while reading stdout and resolves the
    /// tool folder the same way as CheckOgrCommands.
    /// </summary>
    private string runOgrCommand(string command, string query)
    {
      //  test file exists first
      bool bFileNotFound = false;
      string output = "";
      // The shared flags are cleared first, so afterwards they describe only this run.
      _bCmdError = false;
      bCmdWarning = false;

      Process p = new Process();

      p.StartInfo.UseShellExecute = false;
      p.StartInfo.RedirectStandardInput = true;
      p.StartInfo.RedirectStandardOutput = true;
      p.StartInfo.RedirectStandardError = true;
      p.StartInfo.CreateNoWindow = true;

      // Unlike RunACommand, GDAL_DATA is set whenever it is configured, and PATH is not extended.
      if (GDalData.Length > 0)
      {
        p.StartInfo.EnvironmentVariables.Remove("GDAL_DATA");
        p.StartInfo.EnvironmentVariables.Add("GDAL_DATA", GDalData);
      }

      if (ProjLib.Length > 0)
      {
        p.StartInfo.EnvironmentVariables.Remove("PROJ_LIB");
        p.StartInfo.EnvironmentVariables.Add("PROJ_LIB", ProjLib);
      }

      try
      {
        log.Info($"Executing with command: \"{command}\"");

        string commpath = OgrPath;

        bool bAbsPath = false;

        if (Path.IsPathRooted(commpath))
        {
          bAbsPath = true;
        }

        if (!bAbsPath)
        {
          // A relative OgrPath is joined to the folder of the executing assembly. CodeBase is a
          // file URI, so the folder text starts with file:\, which the step below strips (6
          // characters). An empty OgrPath makes commpath[0] throw, and the catch turns that into
          // empty output.
          string dllpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
          if (commpath[0] != '\\')
            commpath = @"\" + commpath;
          commpath = dllpath + commpath;
        }

        if (commpath.IndexOf("file:\\") != -1)
        {
          commpath = commpath.Substring(6);
        }
        // A trailing separator is added so MakePathedFileNameExe receives a complete folder.
        if (commpath[commpath.Length - 1] != Path.DirectorySeparatorChar)
        {
          commpath = commpath + Path.DirectorySeparatorChar;
        }

        // A missing executable is only logged: output stays empty and _bCmdError stays false.
        if (!File.Exists(MakePathedFileNameExe(commpath, command)))
        {
          log.Info($"Executable is not found at the specified path: {commpath}");
          bFileNotFound = true;
        }

        if (!bFileNotFound)
        {
          p.StartInfo.FileName = MakePathedFileNameExe(commpath, command);
          p.StartInfo.Arguments = query;
          p.Start();

          // stderr is read in the background while stdout is read to its end, so a full stderr
          // pipe cannot stall the child while this thread waits on stdout.
          var errTask = p.StandardError.ReadToEndAsync();
          output = p.StandardOutput.ReadToEnd();
          string sErr = errTask.Result;
          // 1 means an unmatched stderr line and 2 means only warning lines; see
          // CheckOutputForError.
          int resultfound = CheckOutputForError(sErr, this.ErrorConfig);
          if (resultfound == 1)
          {
            _bCmdError = true;
          }
          else if (resultfound == 2)
          {
            bCmdWarning = true;
          }



          //  1.4.00.124  Push up the ErrOutput so that BrowserOutput can display a page

          if (IsErrored(output) || _bCmdError || bCmdWarning)
          {
            // On error or warning, stdout and stderr are kept for display; a clean run clears
            // LastRunningOutput but leaves LastError as it was.
            LastRunningOutput = output;
            LastError.ErrorOutput = output + " " + sErr;
            LastError.ErrorCommand = command;
            LastError.ErrorQueryString = query;

            log.Error($"OgrCommand error: {LastError.ErrorOutput}");
          }
          else
          {
            LastRunningOutput = "";
          }

        }
      }
      catch (System.Exception e)
      {
        log.Error($"An error occurs when excuting the following command: {command}", e);
        // Output becomes empty here, but _bCmdError is left as the run set it.
        output = "";
      }
      finally
      {
        p.Close();
      }

      return output;
    }

    /// <summary>
    /// Worker to run GDAL command
    /// </summary>
    /// <param name="sDirectory"></param>
    /// <param name="sFileNameExe"></param>
    /// <param name="sParams"></param>
    /// <param name="bSetGDal"></param>
    /// <returns></returns>
    private string RunACommand(string sDirectory, string sFileNameExe, string sParams, bool bSetGDal)
    {
      string stdOut = string.Empty;
      string stdError = string.Empty;

      // sDirectory is used as given, with no resolution against the assembly folder.
      string pathExe = MakePathedFileNameExe(sDirectory, sFileNameExe);

      // A missing executable sets _bCmdError and returns empty output before the flags are reset,
      // so bCmdWarning keeps its earlier value.
      if (!File.Exists(pathExe))
      {
        log.Error($"Executable is not found: {pathExe}");
        _bCmdError = true;

        return stdOut;
      }

      _bCmdError = false;
      bCmdWarning = false;

      Process p = new Process();

      try
      {
        p.StartInfo.FileName = pathExe;
        p.StartInfo.Arguments = sParams;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardError = true;
        p.StartInfo.CreateNoWindow = true;
        //  Make LaaS find the relevant GDAL binaries first on this server

        if (bSetGDal && GDalData.Length > 0)
        {
          p.StartInfo.EnvironmentVariables.Remove("GDAL_DATA");
          p.StartInfo.EnvironmentVariables.Add("GDAL_DATA", GDalData);
        }

        // PROJ_LIB does not depend on bSetGDal; only GDAL_DATA does.
        if (ProjLib.Length > 0)
        {
          p.StartInfo.EnvironmentVariables.Remove("PROJ_LIB");
          p.StartInfo.EnvironmentVariables.Add("PROJ_LIB", ProjLib);
        }

        // GDAL neccessities will be found if application runs
        // from the installation folder itself. C:\Obridor\RangeGIS

        p.StartInfo.EnvironmentVariables["PATH"] = p.StartInfo.EnvironmentVariables["PATH"] + Path.PathSeparator + GdalCore + Path.PathSeparator;

        log.Info($"Executing with command: \"{pathExe}\" {sParams}");
        p.Start();

        // Each stream is drained on its own thread, so a child writing heavily to either pipe
        // cannot block while the other pipe is being read.
        ProcessState outState = new ProcessState(p);
        System.Threading.Thread outputThread = new(new ThreadStart(outState.GetStdOutput));
        ProcessState errorState = new ProcessState(p);
        System.Threading.Thread errorThread = new(new ThreadStart(errorState.GetStdError));
        outputThread.Start();
        errorThread.Start();

        //  Fix for proj project where it calls schema as same name as layer.
        //  This crashes the system so splitting the output and error streams 
        //  is required.  The ogrinfo and ogr2ogr exes call output but if 
        //  they crash call them error.
        //  In ogr2ogr it also writes progress to error i.e. it writes 10,
        //  20, 30... to the log.
        //  Close() megically happens in the finally clause

        errorThread.Join();
        // Both joins finish before the ProcessState fields are read, so the strings are complete.
        outputThread.Join();
        stdOut = outState.StdOutput;
        log.Debug($"StandardOutput result = {stdOut}");
        stdError = errorState.StdError;
        log.Debug($"StandardError result = {stdError}");
        int resultfound = CheckOutputForError(stdError, this.ErrorConfig);
        log.Debug(string.Format("Checking output for error = {0}", resultfound));
        // An error outranks a warning: bCmdWarning is set only when the stderr check did not
        // return 1.
        _bCmdError = resultfound == 1;
        if (!_bCmdError)
        {
          bCmdWarning = resultfound == 2;
        }


        // stdout is also scanned for failure, failed or error text, so either stream can mark the
        // run.
        if (IsErrored(stdOut) || _bCmdError || bCmdWarning)
        {
          LastRunningOutput = stdOut;
          // When stderr was classified as an error or warning, both streams are recorded;
          // otherwise only stdout, which tripped IsErrored, is kept.
          if (_bCmdError || bCmdWarning)
            LastError.ErrorOutput = "ERROR:\r\n" + stdError + "\r\n--\r\nOUTPUT:\r\n" + stdOut;
          else
            LastError.ErrorOutput = "OUTPUT:\r\n" + stdOut;

          LastError.ErrorCommand = pathExe;
          LastError.ErrorQueryString = sParams;

          log.Error($"Command error: {LastError.ErrorOutput}");
        }
        else
        {
          LastRunningOutput = string.Empty;
        }



      }
      catch (System.Exception e)
      {
        log.Error($"An error occured when executing the following command: {pathExe}", e);
        stdOut = "";
        // An exception counts as an error and gives empty output.
        _bCmdError = true;
      }
      finally
      {
        p.Close();
      }

      return stdOut;
    }

    /// <summary>
    /// For example, "C:\gdal" and "ogrinfo" give "C:\gdal\ogrinfo.exe"; where programs have no
    /// .exe (Linux), "/usr/bin" and "ogrinfo.exe" give "/usr/bin/ogrinfo".
    /// </summary>
    private string MakePathedFileNameExe(string sPath, string sFileName)
    {
      string pathName = Path.Combine(sPath, sFileName);
      if (!sFileName.ToLower().EndsWith(".exe")) pathName = pathName + ".exe";
      // On systems whose separator is /, the four characters .exe are removed again, so callers
      // can pass names ending in .exe on both platforms.
      if (Path.DirectorySeparatorChar == '/') pathName = pathName.Substring(0, pathName.Length - 4);
      return pathName;
    } // MakePathedFileNameExe


    /// <summary>
    /// Resolves OgrPath the same way as runOgrCommand: a relative path goes under the assembly
    /// folder, a file:\ prefix is stripped and a trailing separator is added. It then reports
    /// whether ogrinfo exists there; ogr2ogr is not checked. An empty OgrPath makes the
    /// first-character check throw.
    /// </summary>
    public bool CheckOgrCommands()
    {
      bool found = true;

      string commpath = OgrPath;

      bool bAbsPath = false;

      if (Path.IsPathRooted(commpath))
      {
        bAbsPath = true;
      }

      if (!bAbsPath)
      {
        string dllpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        if (commpath[0] != '\\')
          commpath = @"\" + commpath;
        commpath = dllpath + commpath;
      }

      if (commpath.IndexOf("file:\\") != -1)
      {
        commpath = commpath.Substring(6);
      }
      if (commpath[commpath.Length - 1] != Path.DirectorySeparatorChar)
      {
        commpath = commpath + Path.DirectorySeparatorChar;
      }

      if (!File.Exists(MakePathedFileNameExe(commpath, "ogrinfo.exe")))
      {
        found = false;
      }

      return found;
    }

    /// <summary>
    /// Case-insensitive scan of tool output: true when it contains failed, error, or a failure that
    /// is not part of -skipfailures. Text such as Warning 1: no errors counts too, because any
    /// error substring matches.
    /// </summary>
    private bool IsErrored(string sOutput)
    {
      bool bFlag = false;
      string outStr = sOutput.ToLower();
      int errorPos1 = this.IndexOfFailure(sOutput);
      int errorPos2 = outStr.IndexOf("failed");
      int errorPos3 = outStr.IndexOf("error");

      if (errorPos1 != -1 || errorPos2 != -1 || errorPos3 != -1)
      {
        bFlag = true;
      }

      return bFlag;
    }

    /// <summary>
    /// Returns the position of the first failure that is not the tail of "-skipfailures ", or -1.
    /// An occurrence is skipped when the next "-skipfailures " from the same start begins 5
    /// characters earlier. In "ogr2ogr -skipfailures a.shp", -skipfailures starts at 8 and failure
    /// at 13, so it is skipped and the search resumes at 14. The trailing space is required, so
    /// -skipfailures at the very end of the text counts as a failure.
    /// </summary>
    private int IndexOfFailure(string sOutput)
    {

      int posFromIndex = 0;
      int posReturn = -1;
      bool found = true;

      //  if "failure" not in message at all then no problem, return -1
      //  else if "failure" is part of -skipfailures then ignore it
      //       and keep looking
      //  else it warrants an error....
      do
      {
        int thisPos = sOutput.ToLower().IndexOf("failure", posFromIndex);

        if (thisPos == -1) { found = false; }
        else if (sOutput.ToLower().IndexOf("-skipfailures ", posFromIndex) != (thisPos - 5))
        { found = false; posReturn = thisPos; }
        else
        {
          //  ignore this one but keep looking.
          posFromIndex = thisPos + 1;  //set starting pos for next pass.
        }

      }
      while (found);

      return posReturn;
    }

    // Parses a string to find out if any (Error/Fail) clauses appear in it
    // returns 0 if no lines or all lines match an ignore clause
    //         1 if any line matches neither an ignore nor a warning clause
    //         2 if the remaining lines all match a warning clause
    private int CheckOutputForError(string stdError, string errorConfigFilename)
    {
      // Empty stderr is clean without loading the clause file.
      if (stdError == "")
        return 0;
    
      // Read file. find error string clauses and ignore string clauses
      // find out if lines appear that are not covered by an ignore or warning clause

      CheckError errorcheck = new CheckError(errorConfigFilename);


      bool errorfound = false;
      bool warningfound = false;

      // CRLF, then lone LF, become CR, so the split gives one entry per line whichever line ending
      // the tool used; blank entries are skipped below.
      stdError = stdError.Replace("\r\n", "\r");
      stdError = stdError.Replace("\n", "\r");

      // check each line
      foreach (string line in stdError.Split('\r'))
      {
        string lowerline = line.ToLower();
        bool ignorefound = false;
        bool warningfound2 = false;

        if (lowerline == "")
          continue;

        log.DebugFormat("ErrorCheck checking: {0}", lowerline);

        // try all ignore clauses to see if this line matches any
        for (int i = 0; i < errorcheck.IgnoreClauseCount(); i++)
        {
          IgnoreClause ignoreclause = errorcheck.GetIgnoreClause(i);
          // A line is ignored when it contains the ignore text, case-insensitively, unless the
          // clause has an except-in text that the line also contains. With ignore text warning and
          // except-in fatal, Warning 1: x is ignored, but Warning: fatal x goes on to the warning
          // clauses.
          if (lowerline.IndexOf(ignoreclause.sIgnoreString, StringComparison.OrdinalIgnoreCase) > -1)
          {
            // if ignore
            if (ignoreclause.sExceptIn == "")
            {
              // ignore, line caught ignore clause
              ignorefound = true;
              break;
            }
            if (lowerline.IndexOf(ignoreclause.sExceptIn, StringComparison.OrdinalIgnoreCase) == -1)
            {
              // ignore, line caught ignore clause
              ignorefound = true;
              break;
            }
          }
        }
        if (ignorefound)
        {
          log.Debug("ErrorCheck ignored line");
          continue;
        }

        // try all warning clauses to see if this line matches any
        for (int i = 0; i < errorcheck.WarningClauseCount(); i++)
        {
          WarningClause warningclause = errorcheck.GetWarningClause(i);
          // Warning clauses follow the same except-in rule as ignore clauses.
          if (lowerline.IndexOf(warningclause.sWarningString, StringComparison.OrdinalIgnoreCase) > -1)
          {
            // if warning is not filtered out
            if (warningclause.sExceptIn == "")
            {
              // line caught warning clause
              warningfound2 = true;
              break;
            }
            if (lowerline.IndexOf(warningclause.sExceptIn, StringComparison.OrdinalIgnoreCase) == -1)
            {
              // line caught warning clause
              warningfound2 = true;
              break;
            }
          }
        }
        if (warningfound2)
        {
          log.Debug("ErrorCheck: line contains warning");
          warningfound = true;
          continue;
        }
        else
        {
          // if the line caught no warning or ignore clauses, consider this output it an error
          errorfound = true;
          // The first line matching no clause decides the result, so later lines are not examined.
          break;
        }
      }

      // An error wins over any warnings seen on earlier lines.
      if (errorfound) 
      {
        log.Debug("ErrorCheck confirmed error.");
        return 1;
      }
      if (warningfound) 
      {
        log.Debug("ErrorCheck downgraded error to warning.");
        return 2;
      }

      log.Debug("ErrorCheck ignored all lines, no errors.");
      return 0;
    }
    } 

  /// <summary>
  /// One layer found by GetLayerInfo, holding the map name and its data path, plus connection,
  /// table and SQL fields that GetLayerInfo itself leaves empty.
  /// </summary>
  public class LayerInfo
  {
    public string AliasName;
    public string FullFilePath;
    public string ConnectionString;
    public string TableName;
    public string PostGISSQL;

    /// <summary>
    /// Turns a space-separated host=, dbname=, user=, password= string into an OLE DB style string.
    /// Each token splits at its first =, unknown keys are ignored and a repeated key keeps its last
    /// value. For example, host=h dbname=d user=u password=p gives Provider=PostgreSQL OLE DB
    /// Provider;Password=p;User ID=u;Data Source=h;Location=d;Extended Properties=''. A token
    /// without =, including the empty one a double space leaves, makes propPair[1] throw, and
    /// values cannot contain spaces.
    /// </summary>
    public string PGConnectionString
    {
      //conversion of a "host=... dbname=... user=... password=..." string
      //to a PostgreSQL OLE DB connection string
      get
      {
        string password = string.Empty;
        string user = string.Empty;
        string server = string.Empty;
        string dbname = string.Empty;      

        if (this.ConnectionString.Length > 0)
        {
          string[] properties = this.ConnectionString.Split(' ');

          foreach (string prop in properties)
          {
            string[] propPair = prop.Split(new[] { '=' }, 2);
            string propName = propPair[0];
            string propValue = propPair[1];
            switch (propName.Trim().ToLower()) 
            {
              case "host":
                server = propValue.Trim();
                break;

              case "dbname":
                dbname = propValue.Trim();
                break;

              case "user":
                user = propValue.Trim();
                break;

              case "password":
                password = propValue.Trim();
                break;
            }
          }


          return "Provider=PostgreSQL OLE DB Provider;Password=" +
            password + ";User ID=" + user + ";Data Source=" +
            server + ";Location=" + dbname + ";Extended Properties=''";
        }
        else
        {
          return string.Empty;
        }

      }
    }


    /// <summary>
    /// Every field starts empty, so the property and callers can test Length without null checks.
    /// </summary>
    public LayerInfo()
    {
      this.AliasName = "";
      this.FullFilePath = "";
      this.ConnectionString = "";
      this.TableName = "";
      this.PostGISSQL = "";
    }
  }

  /// <summary>
  /// Add and the indexer give LayerInfo-typed access to CollectionBase's inner list; Count and
  /// Clear come from the base class.
  /// </summary>
  public class LayerInfoCollection : System.Collections.CollectionBase
  {
    public void Add(LayerInfo layerInfo)
    {
      this.InnerList.Add(layerInfo);
    }

    public LayerInfo this[int index]
    {
      get { return (LayerInfo)this.InnerList[index]; }
      set { this.InnerList[index] = value; }
    }
      
  }

  /// <summary>
  /// Holds the program path (RunACommand) or name (runOgrCommand), the argument string and the
  /// captured output of the last run that errored or warned; the run methods overwrite all three
  /// together.
  /// </summary>
  public class BaseErrorDefinition
  {
    //  we may want more information about other errors in the future so keep this
    //  structure (i.e. ... CommandError, QueryError, OutputError...

    public string ErrorCommand = "";
    public string ErrorQueryString = "";
    public string ErrorOutput = "";


    public  BaseErrorDefinition()
    {
    }
  }

  /// <summary>
  /// Reads one redirected stream of a started process to its end, for use as a thread body; the
  /// result field is complete only after that thread has been joined.
  /// </summary>
  public class ProcessState
  {
    private readonly Process pinfo;
    public string StdError;
    public string StdOutput;
    public ProcessState(Process p)
    {
      pinfo = p;
    }

    public void GetStdError()
    {
      StdError = pinfo.StandardError.ReadToEnd();
    }

    public void GetStdOutput()
    {
      StdOutput = pinfo.StandardOutput.ReadToEnd();
    }
  }
}
