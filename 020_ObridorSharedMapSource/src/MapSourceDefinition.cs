/*
 * Describes one map source: its names, a spatial reference given as an SRS string plus a numeric
 * SRID, display details, a collection of layer groups and a hidden flag. DisplayName and
 * Projection are derived from the stored fields, and ConvertNameToPath turns a source name into
 * the path of its XML file.
 */
using System.IO;

using Obridor.Shared.MapSource.Layers;

namespace Obridor.Shared.MapSource
{
	public class MapSourceDefinition
	{
		private string _mapName;
		private string _displayName;
		private string _SRS;
		private int _SRID;
		private string _projectionDefinition;
		private string _iconImage;
		private string _helpInfo;
		private string _GUID;
		private BaseLayerGroupsCollection _layerGroups;
		private bool _bIsHidden;

		private string _name = string.Empty;
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string MapName
		{
			get
			{
				return _mapName;
			}
			set
			{
				_mapName = value;
			}
		}

		public string DisplayName
		{
			get
			{
				// An explicit display name wins; a null or empty one falls back to the map name in
				// brackets, so MapName "Roads" shows as "[Roads]".
				if (!string.IsNullOrEmpty(_displayName))
				{
					return _displayName;
				}
				return string.Format("[{0}]", _mapName);
			}
			set
			{
				_displayName = value;
			}
		}

		public string SRS
		{
			get
			{
				return _SRS;
			}
			set
			{
				_SRS = value;
			}
		}

		public int SRID
		{
			get
			{
				return _SRID;
			}
			set
			{
				_SRID = value;
			}
		}

		public string Projection
		{
			get
			{
				// Joins the two parts with a colon, e.g. SRS "EPSG" and SRID 4326 give
				// "EPSG:4326". If SRS was never set, the result is ":0".
				return string.Format("{0}:{1}", _SRS, _SRID);
			}
		}

		public string ProjectionDefinition
		{
			get
			{
				return _projectionDefinition;
			}
			set
			{
				_projectionDefinition = value;
			}
		}

		public string IconImage
		{
			get
			{
				return _iconImage;
			}
			set
			{
				_iconImage = value;
			}
		}

		public string HelpInfo
		{
			get
			{
				return _helpInfo;
			}
			set
			{
				_helpInfo = value;
			}
		}

		public string GUID
		{
			get { return this._GUID; }
			set { this._GUID = value; }
		}

		public BaseLayerGroupsCollection LayerGroups
		{
			get
			{
				return _layerGroups;
			}
			set
			{
				_layerGroups = value;
			}
		}

		public bool IsHidden
		{
			get
			{
				return _bIsHidden;
			}
			set
			{
				_bIsHidden = value;
			}
		}

		/// <summary>
		/// Sets the string fields it touches to empty and creates an empty layer group collection
		/// so callers can add to it at once. DisplayName, SRS and ProjectionDefinition stay null,
		/// and SRID stays 0.
		/// </summary>
		public MapSourceDefinition()
		{
			this.MapName = "";
			this.HelpInfo = "";
			this.IconImage = "";
			this.GUID = "";
			this.LayerGroups = new BaseLayerGroupsCollection();
			_bIsHidden = false;
		}

		/// <summary>
		/// Turns forward slashes into backslashes, appends the name to the folder and then sets or
		/// replaces the extension. For example, name "roads/main" with folder "C:\maps" gives
		/// "C:\maps\roads\main.xml". A null name throws when Replace is called on it.
		/// </summary>
		public static string ConvertNameToPath(
			string name, string mapSourceFolder)
		{
			var path = Path.Combine(
				mapSourceFolder,
				name.Replace("/", "\\"));
			path = Path.ChangeExtension(path, "xml");
			return path;
		}
	}
}
