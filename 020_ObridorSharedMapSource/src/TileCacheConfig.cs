/*
 * Reads a MapSpur base-map configuration and writes a TileCache disk configuration from it. The
 * constructor loads everything at once: TileCachePath and TilesPath from the BaseMapSources node,
 * then one MapSourceConfig per BaseMapSource, each loaded from config/<MapName>.xml under the root
 * directory. Save then writes tilecache.cfg into TileCachePath, with a [cache] section followed by
 * one section per loaded map source, converting each source's scale list to resolutions.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Obridor.Shared.MapSource
{
	public class TileCacheConfig
	{
		private const string KeyBaseMapSources = "/MapSpur/BaseMapSources";
		private const string KeyBaseMapSource = "/MapSpur/BaseMapSources/BaseMapSource";
		private XmlDocument _mapFileConfig;
		private string _sMapFileConfigPath = string.Empty;
		private ArrayList _baseMapSourceConfigs;
		private string _tileCachePath = string.Empty;
		private string _tilesPath = string.Empty;

		private string _sRootDir = string.Empty;
		public TileCacheConfig(string sMapFileConfigPath, string sRootDir)
		{
			this._sMapFileConfigPath = sMapFileConfigPath;
			this._sRootDir = sRootDir;
			this.ProcessXML();
		}

		/// <summary>
		/// Each BaseMapSource's MapName is loaded from config/&lt;name&gt;.xml under the root dir.
		/// </summary>
		private void ProcessXML()
		{
			this._mapFileConfig = new XmlDocument();
			this._baseMapSourceConfigs = new ArrayList();
			this._mapFileConfig.Load(this._sMapFileConfigPath);
			XmlNode oNode = this._mapFileConfig.SelectSingleNode(KeyBaseMapSources);
			// A missing BaseMapSources node or either attribute fails inside this block and is
			// rethrown as the single configuration error below.
			try
			{
				this._tileCachePath = oNode.Attributes["TileCachePath"].InnerText;
				this._tilesPath		= oNode.Attributes["TilesPath"].InnerText;
			}
			catch
			{
				throw new System.Exception("Problem retrieving TilesPath or TileCachePath. Please check basemap configuration.");
			}
			XmlNodeList bmsNodes = this._mapFileConfig.SelectNodes(KeyBaseMapSource);
			XmlNode bmsNode;
			XmlDocument oMapSourceConfigXml;
			MapSourceConfig oMapSourceConfig;
			foreach (XmlNode node in bmsNodes)
			{
				// Each BaseMapSource needs a MapName child; a missing one fails outside the try
				// block, with no configuration message.
				bmsNode = node.SelectSingleNode("MapName");

				oMapSourceConfigXml = new XmlDocument();
				oMapSourceConfigXml.Load(Path.Combine(this._sRootDir, "config", bmsNode.InnerText + ".xml"));
				oMapSourceConfig = new MapSourceConfig(oMapSourceConfigXml);
				this._baseMapSourceConfigs.Add(oMapSourceConfig);
			}

		}

		/// <summary>
		/// Scales above 1 are inverted first, so 2500 becomes 0.0004 and gives
		/// 1/(0.0004*2834.6472), about 0.882. A scale of 1 or below is taken as already a fraction.
		/// </summary>
		private double GetResolutionFromScale(double scale)
		{
			// MapServer uses resolution instead of scale.
			// The formula is: 1 / (scale * 39.3701 inches per meter * 72 ppi).
			
			if (scale > 1.0) 
			{
				scale = 1/scale;
			}
			return 1/(scale * 39.3701 * 72);

		}
		public void Save()
		{
			Directory.CreateDirectory(this._tileCachePath);
			// The directory is created if needed, and any existing tilecache.cfg is overwritten.
			TextWriter tcTextWriter = new StreamWriter(Path.Combine(this._tileCachePath, "tilecache.cfg"));
			try
			{
				tcTextWriter.WriteLine("[cache]");
				tcTextWriter.WriteLine("type=Disk");
				tcTextWriter.WriteLine("base=" + this._tilesPath);
				foreach (MapSourceConfig msConfig in this._baseMapSourceConfigs)
				{
					tcTextWriter.WriteLine();
					tcTextWriter.WriteLine("[" + msConfig.BaseMapDef.Name + "]");
					tcTextWriter.WriteLine("type=" + msConfig.BaseMapDef.BaseMapType);
					// The URL is the first URI, or nothing when there are none, followed by the
					// map name with each backslash doubled.
					tcTextWriter.WriteLine("url=" + (msConfig.BaseMapDef.URI.Count > 0 ? msConfig.BaseMapDef.URI[0] : "") + msConfig.MapName.Replace("\\", "\\\\"));
					tcTextWriter.WriteLine("layers=" + msConfig.BaseMapDef.Name);
					tcTextWriter.WriteLine("resolutions=" + this.ConvertScaleListToResolutionList(msConfig.BaseMapDef.Scales));
					// Takes the text after the first "/", so "image/png" gives "png"; a format
					// without a slash is written whole.
					tcTextWriter.WriteLine("extension=" + msConfig.BaseMapDef.Format.Substring(msConfig.BaseMapDef.Format.IndexOf("/") + 1));
					tcTextWriter.WriteLine("srs=EPSG:27700");
					tcTextWriter.WriteLine("bbox=" + msConfig.StartupView.minX + "," + msConfig.StartupView.minY + "," + msConfig.StartupView.maxX + "," + msConfig.StartupView.maxY);
					tcTextWriter.WriteLine("watermarkImage=" + msConfig.BaseMapDef.Watermark);
					tcTextWriter.WriteLine("metaBuffer=150");
				}
			}
			finally
			{
				tcTextWriter.Close();
			}
		}

		/// <summary>
		/// An empty list gives an empty string; "2500,1250" gives about "0.882,0.441". Parsing and
		/// formatting follow the current culture, and a non-numeric entry throws.
		/// </summary>
		private string ConvertScaleListToResolutionList(string scaleList)
		{
			string resolutionString = string.Empty;
			double resolution = 0;
			double scale = 0;

			if (scaleList.Length > 0)
			{
				string[] scaleStringArray = scaleList.Split(new char[]{','});
				foreach (string sScale in scaleStringArray)
				{
					scale = Convert.ToDouble(sScale);
					resolution = this.GetResolutionFromScale(scale);
					resolutionString = resolutionString + resolution.ToString() + ",";
				}
				resolutionString = resolutionString.TrimEnd(new char[]{','});
			}
			return resolutionString;
		}
	}
}
