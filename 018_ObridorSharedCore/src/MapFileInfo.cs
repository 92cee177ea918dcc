using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
  /// <summary>
  /// Parses a MapServer mapfile into its SHAPEPATH, its projections and its layers. When the file
  /// does not exist, or parsing fails, the defaults stay in place.
  /// </summary>
  public class MapFileInfo
  {
    public int ProjectionSRID;
    /// <summary>
    /// Counts projections defined by hand so that each one gets its own negative SRID: -1, -2, and
    /// so on.
    /// </summary>
    public int manualProjectionCount;
    public LayerInfoCollection LayerInfoList = new LayerInfoCollection();
    public string MapFilePath = string.Empty;
    public string ProjectionSRS = "EPSG";
    public Projections Projections = new Projections();
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Obridor.Shared.Core");

    public MapFileInfo() { }

    private string getProjection(string block)
    {
      // The lookbehind skips a PROJECTION that has a LAYER earlier on its line, and the match ends
      // at the first END that sits at the start of a line.
      var projectionRegEx = new Regex(@"(?<!\n\s*LAYER.*?)PROJECTION(\s|\n)+(?<projection_config>.+?)\n\s*END",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

      var projection = string.Empty;
      var projectionMatch = projectionRegEx.Match(block);
      if (projectionMatch.Success)
      {
        projection = projectionMatch.Groups["projection_config"].Value.Trim();
        log.Debug("Found contents of PROJECTION block:");
        log.Debug(projection);
      }

      return projection;
    }

    private int getSRIDFromProjection(string projection)
    {
      int srid;

      var sridRegEx = new Regex(@"""init=epsg:(?<srid>\d+)""",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

      var sridMatch = sridRegEx.Match(projection);
      if (sridMatch.Success)
      {
        srid = Convert.ToInt32(sridMatch.Groups["srid"].Value);
        log.DebugFormat("Found SRID: {0}", sridMatch.Groups["srid"].Value);
      }
      else
      {
        log.DebugFormat("No SRID found, assuming manual projection definition");
        manualProjectionCount++;
        // A projection with no epsg code gets a negative id, which cannot clash with a real EPSG
        // code.
        srid = -1 * manualProjectionCount;
      }

      return srid;
    }

    private Projections getProjections(string mapserverConfig)
    {
      var projs = new Projections();
      var projlibRegEx = new Regex(@"^\s*CONFIG\s+""PROJ_LIB""\s+""(?<proj_lib_path>.+)""\s*$",
        RegexOptions.IgnoreCase | RegexOptions.Multiline);

      log.Info("Looking for projections in a library file");

      var projlibMatch = projlibRegEx.Match(mapserverConfig);
      if (projlibMatch.Success)
      {
        var projectionLibraryPath = projlibMatch.Groups["proj_lib_path"].Value;

        log.DebugFormat("Found PROJ_LIB value: {0}", projectionLibraryPath);
        if (!Path.IsPathRooted(projectionLibraryPath))
        {
          // A relative PROJ_LIB is resolved against the mapfile's folder, not the working
          // directory.
          projectionLibraryPath = Path.Combine(Path.GetDirectoryName(MapFilePath), projectionLibraryPath);
        }
        // The definitions are read from the file named "epsg" inside the PROJ_LIB folder.
        projectionLibraryPath = Path.Combine(Path.GetFullPath(projectionLibraryPath), "epsg");

        log.InfoFormat("File containing projection definitions: {0}", projectionLibraryPath);
        if (File.Exists(projectionLibraryPath))
        {
          var sr = new StreamReader(projectionLibraryPath);
          var content = sr.ReadToEnd();
          sr.Close();

          // Each line has the form "<srid> definition <>". For example, "<4326> +proj=longlat <>"
          // gives 4326 and "+proj=longlat". A repeated srid makes Add throw.
          foreach (Match proj in Regex.Matches(content, @"^\<(?<srid>\d+)\>\s*(?<definition>.+?)\s*\<\>\s*$", RegexOptions.Multiline))
          {
            var srid = Convert.ToInt32(proj.Groups["srid"].Value);
            var def = proj.Groups["definition"].Value;
            projs.Add(srid, new Projection(srid, def));
          }
        }
        else
        {
          log.Error("Projection path does not exist");
        }
      }

      if (projs.Count == 0)
      {
        log.Info("No projection library file found");
      }
      else
      {
        log.InfoFormat("{0} projection definitions found", projs.Count.ToString());
      }

      return projs;
    }

    /// <summary>
    /// Reads layer names from from a string containing the contents of a Mapfile;
    /// uses a provided array of Regexes to capture the relevant information
    /// </summary>
    /// <param name="fileContents">
    /// Contents of a Mapfile
    /// </param>
    /// <param name="regexes">
    /// Array of regexes that capture, in group 1, the data required. Normally
    /// these will match multiple times for the whole string so use Regex.Matches
    /// </param>
    /// <returns>
    /// A list which contains the requested capture groups, each mapped to a string array
    /// containing one entry per match
    /// </returns>
    public static List<string[]> ParseMapFileContents(string fileContents, Regex[] regexes)
    {
      var mapValues = new List<string[]>();
      foreach (var r in regexes)
      {
        var tmpValues = new List<string>();
        foreach (Match m in r.Matches(fileContents))
        {
          if (m.Groups.Count > 1)
            tmpValues.Add(m.Groups[1].Value);
          else
            tmpValues.Add(m.Groups[0].Value);

        }
        mapValues.Add(tmpValues.ToArray());
      }

      return mapValues;
    }

    private void ParseMapfileLayers(string content, string shapepath)
    {
      // Only used to log the table name for a plain "select * from" query.
      var queryRegEx = new Regex(@"DATA.+?select[\s]+[*][\s]+from[\s]+(?<tablename>[A-Za-z_.]+)", RegexOptions.IgnoreCase);

      // Each match runs from a LAYER keyword at the start of a line up to the next such LAYER or
      // the end of the text. A layer on the very first line is missed because no newline comes
      // before it.
      foreach (Match m in Regex.Matches(content, @"\n\s*LAYER\s.+?(?=(\n\s*LAYER\s|\Z))", RegexOptions.IgnoreCase | RegexOptions.Singleline))
      {
        var layer = m.Captures[0].Value;
        var layerNameMatch = Regex.Match(layer, @"NAME\s+([""'](?<name>[^""']*)[""']\s|(?<name>[^\s]+)\s)", RegexOptions.Multiline);
        if (!m.Success)
        {
          break;
        }

        string layername = layerNameMatch.Groups["name"].Value;
        log.Debug("Parsing layer config for " + layername);

        string shapefile = string.Empty;
        int nextdatablock;
        string endblock;

        // CONNECTION is checked before DATA, and the value runs to the end of the line. An index
        // of 0 cannot occur, because each layer starts with a newline.
        nextdatablock = layer.IndexOf("CONNECTION ", StringComparison.OrdinalIgnoreCase);
        if (nextdatablock > 0)
        {
          endblock = layer.Substring(nextdatablock + 11);
          shapefile = endblock.Substring(0, endblock.IndexOf("\n"));
          shapefile = shapefile.Trim();
          shapefile = shapefile.Trim(new char[] { '"' });

          if (queryRegEx.IsMatch(layer))
          {
            string tablename = queryRegEx.Match(layer).Groups["tablename"].Value;
            log.Info("Found PostgreSQL table name: " + tablename);
          }
        }
        else
        {
          nextdatablock = layer.IndexOf("DATA ", StringComparison.OrdinalIgnoreCase);
          if (nextdatablock != -1)
          {
            // "METADATA " also contains "DATA ", so the search moves past METADATA and looks for
            // the real DATA line.
            if ((nextdatablock >= 4) && (layer.Substring(nextdatablock - 4, 4).ToUpper() == "META"))
            {
              layer = layer.Substring(nextdatablock + 5);
              nextdatablock = layer.ToUpper().IndexOf("DATA ");
              if (nextdatablock != -1)
              {
                endblock = layer.Substring(nextdatablock + 5);
                shapefile = endblock.Substring(0, endblock.IndexOf("\n"));
                shapefile = shapefile.Trim(new char[] { '"' });
                shapefile = shapefile.Trim();
                // A DATA value with no .shp gets the extension added, as MapServer accepts
                // shapefile names without it.
                if (shapefile.ToUpper().IndexOf(".SHP") == -1)
                {
                  shapefile = shapefile + ".shp";
                }
              }
            }
            else
            {
              endblock = layer.Substring(nextdatablock + 5);
              shapefile = endblock.Substring(0, endblock.IndexOf("\n"));
              shapefile = shapefile.Trim(new char[] { '"' });
              shapefile = shapefile.Trim();
              if (shapefile.ToUpper().IndexOf(".SHP") == -1)
              {
                shapefile = shapefile + ".shp";
              }
            }
          }
        }

        if (!string.IsNullOrEmpty(shapefile))
        {
          try
          {
            // Path.Combine throws on illegal path characters. That layer is skipped and the rest
            // continue.
            shapefile = Path.Combine(shapepath, shapefile);
          }
          catch
          {
            log.Error("Failed to create path to shapefile " + shapefile + " using path " + shapepath + " for layer " + layername);
            continue;
          }

          shapefile = shapefile.Replace("/", "\\");
          LayerInfo li = new LayerInfo
          {
            AliasName = layername
          };

          var connType = new Regex(@"(^[\s]*CONNECTIONTYPE[\s]+POSTGIS[\s]*$)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
          string connString = string.Empty;
          if (connType.IsMatch(layer))
          {
            log.Debug("Found POSTGIS connection type, obtaining connection string");
            var connValue = new Regex(@"([\s]*CONNECTION[\s]+""(?<connstring>[^""]+)[\n]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var connMatch = connValue.Match(layer);
            if (connMatch.Success)
            {
              connString = connMatch.Groups["connstring"].Value;
              log.DebugFormat("Found postgis connection string: {0}", connString);

              li.ConnectionString = connString;
              li.PostGISSQL = BuildOGRInfoSQL(layer);
            }
          }

          // PostGIS layers keep an empty FullFilePath. GetFieldsInfo relies on this to pick the
          // database branch.
          if (connString == string.Empty)
          {
            li.FullFilePath = shapefile;
          }

          LayerInfoList.Add(li);
        }
      }

      log.Info(LayerInfoList.Count + " layers are found.");
    }

    /// <summary>
    /// Reads the mapserver configuration information.
    /// The main file is read and the contents of each included file are inserted in place of its include line.
    /// </summary>
    /// <param name="filename">Filename of main Mapfile</param>
    /// <returns>String containing full Mapserver configuration; includes used files will be read and inserted into the main string</returns>
    public static string ReadMapServerConfig(string filename)
    {
      log.Info("Reading MapServer map file: " + filename);

      var files = new List<string>(File.ReadAllLines(filename));
      var outputLines = new List<string>();
      var expInclude = new Regex(@"^\s*INCLUDE\s*\""(?<name>[^\""]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

      foreach (string line in files)
      {
        var matchInclude = expInclude.Match(line);
        if (!matchInclude.Success)
        {
          outputLines.Add(line);
          continue;
        }
        var includeFilename = matchInclude.Groups["name"].Value;
        // The trailing backslash makes the Uri treat the folder as a directory, so a relative
        // include name resolves inside it.
        var fullPath = new Uri(new Uri(Path.GetDirectoryName(filename) + @"\", UriKind.Absolute), includeFilename);
        if (File.Exists(fullPath.LocalPath))
        {
          var includeFile = new List<string>(File.ReadAllLines(fullPath.LocalPath));
          outputLines.AddRange(includeFile);
        }
      }

      return string.Join("\n", outputLines.ToArray());
    }

    /// <summary>
    /// The order matters: comments are stripped before parsing, and projections are loaded before
    /// the SRID lookup. Any exception is logged and leaves the object partly filled.
    /// </summary>
    public MapFileInfo(string filename)
    {
      if (!File.Exists(filename))
      {
        return;
      }

      MapFilePath = filename;

      try
      {
        // First obtain the one big string containing the Mapserver configuration
        string fileContents = ReadMapServerConfig(filename);

        fileContents = StripComments(fileContents);

        // Get the shape path from the file contents
        int shapePathIndex = fileContents.IndexOf("SHAPEPATH ", StringComparison.OrdinalIgnoreCase);
        string shapePath = string.Empty;
        if (shapePathIndex != -1)
        {
          shapePath = fileContents.Substring(shapePathIndex + 9);
          shapePath = shapePath.Substring(0, shapePath.IndexOf("\n"));
        }

        shapePath = shapePath.Trim(new char[] { '\r', '\n', '\t', ' ', '"' });
        log.Info("The 'SHAPEPATH' setting is \"" + shapePath + "\"");

        this.Projections = getProjections(fileContents);

        string projString = getProjection(fileContents);
        ProjectionSRID = getSRIDFromProjection(projString);

        if (ProjectionSRID < 0)
        {
          Projections.Add(ProjectionSRID, new Projection(ProjectionSRID, projString));
          log.InfoFormat("Added custom projection '{0}'", ProjectionSRID.ToString());
        }
        else
        {
          // If we were using a proj file this collection will also contain the used projection, but in the case where we use a custom
          // projection defn it will not; so add the manual projection value to the available list
          if (!Projections.ContainsKey(ProjectionSRID))
          {
            log.ErrorFormat(".map file is set to use EPSG:{0} but this does not exist in the list of supported projections. Mapserver will not work!",
              ProjectionSRID.ToString());
          }
        }

        ParseMapfileLayers(fileContents, shapePath);
      }
      catch (Exception e)
      {
        log.Error("Could not get information for map file: " + filename, e);
        return;
      }
    }

    /// <summary>
    /// Turns a PostGIS DATA value into SQL for ogrinfo. A value of the form "geom from (subquery)
    /// as t" gives the text between the outermost brackets. Without brackets, the first word is
    /// dropped, "SELECT *" is put in front, and anything from " USING " on is cut.
    /// </summary>
    private string BuildOGRInfoSQL(string sLayer)
    {
      var sQuery = string.Empty;

      // Obtain the DATA string to make into a query
      var layerRegex = new Regex("\\sDATA\\s+[\"'](?<datastring>.+)[\"'].*$",
        RegexOptions.IgnoreCase | RegexOptions.Multiline);
      var layerMatch = layerRegex.Match(sLayer);
      if (layerMatch.Success)
      {
        sQuery = layerMatch.Groups["datastring"].Value.Replace('\t', ' ').Trim();
      }
      else
      {
        return sQuery;
      }

      // Get the base query string i.e. remove the bracket and whatever IS in those brackets
      int iBeginIndex = sQuery.IndexOf("(");
      int iEndIndex = sQuery.LastIndexOf(")");
      if (iBeginIndex > -1 && iEndIndex > -1)
      {
        sQuery = sQuery.Substring(iBeginIndex + 1, iEndIndex - iBeginIndex - 1);
      }
      else
      {
        //No brackets so we perform an old fashioned query SELECT f.the_geom,d.id, AS "id", f.geometry_srid  FROM "MYMAP_LANDMARK_FEATURE" f JOIN "MYMAP_LANDMARK_DATASOURCE" d USING  (id)
        //We split it into 2 parts and take the first part only; we must add SELECT * at the beginning to make the ogrinfo call valid
        int iBeginWhiteSpaceIndex = sQuery.IndexOf(' ');
        sQuery = sQuery.Substring(iBeginWhiteSpaceIndex);
        sQuery = "SELECT * " + sQuery;
        var joinIndex = sQuery.ToUpper().IndexOf(" USING ");
        if (joinIndex != -1)
        {
          sQuery = sQuery.Substring(0, joinIndex);
        }
      }

      return sQuery;
    }

    /// <summary>
    /// The tabfilename parameter is not read. A file layer is looked up beside the mapfile first
    /// and then relative to the working directory. When neither exists, the result is an empty
    /// array.
    /// </summary>
    public string[] GetFieldsInfo(string tabfilename, int index)
    {
      // Just get the shape filename without the other stuff
      string sFilename = LayerInfoList[index].FullFilePath;
      string[] aFields = new string[] { };

      log.Info("Getting field information for:\t" + LayerInfoList[index].AliasName);

      if (sFilename != string.Empty)
      {
        if ((sFilename.ToUpper().IndexOf(".TAB") == -1) && (sFilename.ToUpper().IndexOf(".SHP") == -1))
        {
          sFilename += ".SHP";
        }

        log.Info("File to retrieve fields info is:\t" + sFilename);

        string sFullPath = Path.Combine(MapFilePath.Substring(0, MapFilePath.LastIndexOf("\\") + 1), sFilename);
        bool fileFound = File.Exists(sFullPath);
        if (!fileFound && File.Exists(sFilename)) // search in current dir
        {
          fileFound = true;
          sFullPath = sFilename;
        }

        if (fileFound)
        {
          aFields = OgrInfoUtils.GetFields(sFullPath);
        }
      }
      else
      {
        log.Info("Query to retrieve fields info is:\t" + LayerInfoList[index].PostGISSQL);
        aFields = OgrInfoUtils.GetFields(LayerInfoList[index].ConnectionString, true, LayerInfoList[index].PostGISSQL);
      }

      return aFields;
    }

    /// <summary>
    /// Strip comments from a string using regex, using the RegexOptions.IgnoreCase additional modifier.
    /// </summary>
    /// <param name="sInString">In string to parse.</param>
    /// <returns>String without comments.</returns>
    private string StripComments(string sInString)
    {
      // This simple function works well before Mapscript 6.6.x. But since 6.6.x (FME2013)
      // it is no longer possible to strip comments properly due to occurrences of a '#' character inside
      // a quoted string. In those cases this function will cut off way too much.
      //
      return Regex.Replace(sInString, @"#.*", "", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Strip single-line comments, i.e. those that start with '#', from a
    /// multi-line string containing a mapfile, while retaining those in lines that
    /// also partially take the form of other Mapfile constructs.
    /// </summary>
    /// <param name="mapfile">string of entire mapfile</param>
    /// <returns>string of entire mapfile with comments removed</returns>
    public static string StripCommentsFromMapfile(string mapfile)
    {
      // Blank lines are dropped, and line endings come back as Environment.NewLine.
      string[] maplines = mapfile.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

      StringBuilder sb = new StringBuilder();
      // The quote state carries across lines, so an unclosed quote keeps '#' from starting a
      // comment on later lines until the quote closes.
      bool inDoubleQuotes = false; // Are we currently within a pair of ""
      foreach (string line in maplines)
      {
        string trimmedLine = "";
        if (line.Trim().Length == 0)
          continue;

        if (line.IndexOf("#") > -1 || line.IndexOf("\"") > -1)
        {
          // Has a # or " character in, need to parse whole line, and only include # if outside quotes
          foreach (char c in line)
          {
            bool exitLoop = false;
            switch (c)
            {
              case '\"':
                inDoubleQuotes = !inDoubleQuotes;
                break;
              case '#':
                if (!inDoubleQuotes)
                  exitLoop = true;
                break;
              default:
                break;
            }
            if (exitLoop)
              break;

            trimmedLine += c;
          }
        }
        else
        {
          // Doesn't have a # or " in this line, so can use as is
          trimmedLine = line;
        }

        if (trimmedLine.Trim().Length != 0)
          sb.AppendLine(trimmedLine);
      }

      return sb.ToString();
    }
  }
}
