/*
 * Finds the geometry columns of a PostgreSQL database by reading public.geometry_columns together
 * with information_schema, and keeps the result for each connection string in one static cache
 * shared by every GeometryTables instance. GetTablesWithGeometry queries the database only when
 * its connection string is not cached yet, sorts the rows by schema and table name, and stores
 * them through Add. ClearCache empties the cache, so the next call queries again. Each row becomes
 * a GeometryTable, whose setters turn the raw type names into enums that choose its icon and
 * tooltip.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Collections.Generic;
using Npgsql;
using Obridor.Shared.Config;
using log4net;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// A cached list of tables with geometry columns in the current database connection
	/// </summary>
	public class GeometryTables
	{
        // The other spellings are aliases of the same stored values; in this order Enum.GetName
        // gives Point, Polygon and LineString.
        public enum GeometryTypeEnum
        {
            POINT = 0, point = POINT, Point = POINT,
            /// <summary>
            /// POLYGON has no initializer, so it takes one more than the member before it, the
            /// alias Point with value 0. POLYGON is therefore 1, LINE is 2 and GEOMETRY is 3, while
            /// UNKNOWN stands apart at 9999.
            /// </summary>
            POLYGON, polygon = POLYGON, Area = POLYGON, Polygon = POLYGON,
            LINE, line = LINE, LineString = LINE, Line = LINE,
            GEOMETRY,
            UNKNOWN = 9999
        }

        /// <summary>
        /// Keyed by the exact connection string text, so two strings that differ only in spacing or
        /// order get separate entries; the GeometryTable objects in these lists are the ones handed
        /// to every caller.
        /// </summary>
        private static Dictionary<string, List<GeometryTable>> _Cache = new Dictionary<string, List<GeometryTable>>();


        public GeometryTable[] GetTablesWithGeometry(string connectionString)
        {            
            List<GeometryTable> geometryTables = new List<GeometryTable>();
            List<GeometryTable> cachedTables = new List<GeometryTable>();

            // This check runs outside the lock, so two threads that miss at the same time can both
            // query; Add then replaces the first list with the second.
            if (!_Cache.ContainsKey(connectionString))
            {
                // GetGeometryTables reports its own connection and SQL errors and returns what it
                // read, so a failed lookup caches an empty list, which later calls get back until
                // ClearCache runs.
                try
                {
                    geometryTables = GetGeometryTables(connectionString);
                }
                catch
                {
                    geometryTables = new List<GeometryTable>();
                }

                geometryTables.Sort(delegate(GeometryTable x, GeometryTable y)
                {
                    // The sort key is "schema.name", compared with the current culture; for
                    // example, "public.roads" sorts before "public.zones".
                    return string.Format("{0}.{1}", x.Schema, x.Name).CompareTo(string.Format("{0}.{1}", y.Schema, y.Name));
                });

                lock (_Cache) 
                {
                    Add(connectionString, geometryTables);            
                }
            }

            // The key can be missing here if ClearCache ran on another thread after Add; an empty
            // array is returned in that case.
            if (!_Cache.ContainsKey(connectionString))
            {
                return new GeometryTable[0];
            }

            // ToArray gives each caller its own array, but the elements are the cached objects
            // themselves.
            return _Cache[connectionString].ToArray();
        }

        /// <summary>
        /// Opens a connection and runs one query, building a GeometryTable from each usable row.
        /// Connection and SQL failures are shown in a warning box instead of being thrown, and the
        /// rows read before a failure are still returned.
        /// </summary>
        private List<GeometryTable> GetGeometryTables(string connectionString)
        {
            List<GeometryTable> tables = new List<GeometryTable>();

            using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
            {
                try
                {
                    //Connect to Datasource
                    conn.Open();

                    using (NpgsqlCommand cmd = new NpgsqlCommand())
                    {
                        try
                        {
                            string catalog = "";
                            string schema = "";
                            string name = "";
                            string geom = "";
                            int coord = 0;
                            int srid = 0;
                            string type = "";
                            string table_type = "";

                            //Setup command properties
                            cmd.Connection = conn;
                            // The timeout is in seconds. Both joins in the query below are outer
                            // joins, so every geometry_columns row comes back, and table_type is
                            // NULL when information_schema.tables has no row with that schema and
                            // table name.
                            cmd.CommandTimeout = 60;

                            //Prepare the SQL to read the geometry columns together with the type of their table or view
                            cmd.CommandText = @"
WITH 
    matching_columns AS (
		SELECT table_schema,table_name,column_name
		FROM information_schema.columns 
		WHERE table_schema IN (SELECT f_table_schema FROM public.geometry_columns)
		AND table_name IN (SELECT f_table_name FROM public.geometry_columns)
		AND column_name IN (SELECT f_geometry_column FROM public.geometry_columns)
	), 
	valid_tables AS (
		SELECT table_schema, table_name, table_type 
		FROM information_schema.tables  
		WHERE COALESCE(table_type, '') <> '' )
SELECT 
	gcol.f_table_catalog, 
	gcol.f_table_schema, 
	gcol.f_table_name, 
	gcol.f_geometry_column, 
	gcol.coord_dimension, 
	gcol.srid, 
	gcol.type,
	tabs.table_type
FROM 
	public.geometry_columns gcol
	LEFT OUTER JOIN 
	matching_columns col 
		ON col.table_schema = gcol.f_table_schema 
		AND col.table_name = gcol.f_table_name 
		AND col.column_name = gcol.f_geometry_column
	LEFT OUTER JOIN valid_tables tabs 
		ON tabs.table_schema = gcol.f_table_schema 
		AND tabs.table_name = gcol.f_table_name
                            ";
                            cmd.CommandType = CommandType.Text;
                            using (NpgsqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.Default))
                            {
                                while (rdr.Read())
                                {
                                    // A NULL field reads as DBNull, whose ToString gives an empty
                                    // string, so none of these variables is ever null.
                                    catalog = rdr["f_table_catalog"].ToString();
                                    schema = rdr["f_table_schema"].ToString();
                                    name = rdr["f_table_name"].ToString();
                                    geom = rdr["f_geometry_column"].ToString();
                                    // An empty string from NULL makes TryParse fail and leave 0 in
                                    // coord; srid on the next line works the same way.
                                    int.TryParse(rdr["coord_dimension"].ToString(), out coord);
                                    int.TryParse(rdr["srid"].ToString(), out srid);
                                    type = rdr["type"].ToString();
                                    table_type = rdr["table_type"].ToString();

                                    // Rows without a schema, a table name or a geometry type are
                                    // skipped; an empty catalog or geometry column name is kept.
                                    if (!string.IsNullOrEmpty(schema) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type))
                                    {
                                        tables.Add(new GeometryTable(catalog, schema, name, geom, coord, srid, type, table_type));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An SQL failure is reported here and not rethrown, so the method goes
                            // on to return the rows collected so far.
                            AutoMessageBox.Show("An error occurred while trying to execute the SQL statement\r\n\r\n" + ex.Message, "Sql error",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AutoMessageBox.Show("An error occurred while trying to connect to the datasource\r\n\r\n" + ex.Message, "Connection error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            return tables;
        }

        /// <summary>
        /// Empties the cache for all connection strings, so the next GetTablesWithGeometry call for
        /// each one queries the database again.
        /// </summary>
        public static void ClearCache()
        {
            lock (_Cache)
            {
                _Cache.Clear();
            }
        }

        /// <summary>
        /// Removes the old entry first, because Dictionary.Add throws when the key is already
        /// present; the caller's lock on the same object nests, since Monitor locks are reentrant.
        /// </summary>
        private void Add(string connectionString, List<GeometryTable> tables)
        {
            lock (_Cache)
            {
                if (_Cache.ContainsKey(connectionString))
                {
                    _Cache.Remove(connectionString);
                }

                _Cache.Add(connectionString, tables);
            }
        }
    }

    /// <summary>
    /// Description of a table which has a geometry column
    /// </summary>
    public class GeometryTable
    {
        /// <summary>
        /// Every property has a private setter, so after construction only SetGeometryDefinition
        /// and SetTableType can change GeometryType, GeometryIsMulti and TableType.
        /// </summary>
        public string Catalog
        {
            get;
            private set;
        }

        public string Schema
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string GeometryColumn
        {
            get;
            private set;
        }

        /// <summary>
        /// CoordDimension and SRID hold 0 when the database value was NULL or not a number, and
        /// always hold 0 from the two-argument constructor.
        /// </summary>
        public int CoordDimension
        {
            get;
            private set;
        }

        public int SRID
        {
            get;
            private set;
        }

        public GeometryTables.GeometryTypeEnum GeometryType
        {
            get;
            private set;
        }

        public bool GeometryIsMulti
        {
            get;
            private set;
        }

        public SqlQueryUtils.SqlTypeEnum TableType
        {
            get;
            private set;
        }

        /// <summary>
        /// Each read loads the embedded PNG again and returns a new Bitmap copy; any TableType
        /// other than TABLE or VIEW gets the warning icon.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                switch (TableType)
                {
                    case SqlQueryUtils.SqlTypeEnum.TABLE:
                        return (Bitmap)EmbeddedResources.GetEmbeddedImage(Assembly.GetExecutingAssembly(), "Resources.table.png");
                    case SqlQueryUtils.SqlTypeEnum.VIEW:
                        return (Bitmap)EmbeddedResources.GetEmbeddedImage(Assembly.GetExecutingAssembly(), "Resources.view.png");
                    default:
                        return (Bitmap)EmbeddedResources.GetEmbeddedImage(Assembly.GetExecutingAssembly(), "Resources.ic_warning_black_18dp_1x.png");
                }
            }
        }

        public string Tooltip
        {
            get
            {
                switch (TableType)
                {
                    case SqlQueryUtils.SqlTypeEnum.TABLE:
                        return "The data for this is being returned from a table";
                    case SqlQueryUtils.SqlTypeEnum.VIEW:
                        return "The data for this is being returned from a view";
                    default:
                        return "The data for this is being returned from an unknown entity";
                }
            }
        }

        /// <summary>
        /// Catalog and geometry column are empty and the numbers are 0. GeometryType becomes
        /// UNKNOWN through the default branch, and TableType is never set, so it keeps the default
        /// value of its enum type.
        /// </summary>
        public GeometryTable(string schema, string name)
        {
            this.Catalog = "";
            this.Schema = schema;
            this.Name = name;
            this.GeometryColumn = "";
            this.CoordDimension = 0;
            this.SRID = 0;
            this.SetGeometryDefinition("unknown");
        }

        public GeometryTable(string catalog, string schema, string name, string geometryColumn, int coordDimension, int srid, string geometryTypeName,string tableTypeName)
        {
            this.Catalog = catalog;
            this.Schema = schema;
            this.Name = name;
            this.GeometryColumn = geometryColumn;
            this.CoordDimension = coordDimension;
            this.SRID = srid;
            this.SetGeometryDefinition(geometryTypeName);
            this.SetTableType(tableTypeName);
        }

        /// <summary>
        /// Matching ignores case, and each multi name sets GeometryIsMulti and then jumps to its
        /// single form. For example, "MULTIPOLYGON" gives POLYGON with GeometryIsMulti true, while
        /// a name not listed, such as "GEOMETRYCOLLECTION", gives UNKNOWN.
        /// </summary>
        public void SetGeometryDefinition(string geometryName)
        {
            // The flag is reset first because the method is public and can run again on the same
            // object; without the reset, a later single type would keep an earlier multi flag.
            this.GeometryIsMulti = false;
            switch (geometryName.ToLower())
            {
                case "multipoint":
                    {
                        this.GeometryIsMulti = true;
                        goto case "point";
                    }
                case "point":
                    {
                        this.GeometryType = GeometryTables.GeometryTypeEnum.POINT;
                        break;
                    }
                case "multiline":
                case "multilinestring":
                    {
                        this.GeometryIsMulti = true;
                        goto case "line";
                    }
                case "line":
                case "linestring":
                    {
                        this.GeometryType = GeometryTables.GeometryTypeEnum.LINE;
                        break;
                    }
                case "multipolygon":
                    {
                        this.GeometryIsMulti = true;
                        goto case "polygon";
                    }
                case "polygon":
                    {
                        this.GeometryType = GeometryTables.GeometryTypeEnum.POLYGON;
                        break;
                    }
                case "multigeometry":
                    {
                        this.GeometryIsMulti = true;
                        goto case "geometry";
                    }
                case "geometry":
                    {
                        this.GeometryType = GeometryTables.GeometryTypeEnum.GEOMETRY;
                        break;
                    }
                default:
                    {
                        this.GeometryType = GeometryTables.GeometryTypeEnum.UNKNOWN;
                        break;
                    }
            }
        }

        /// <summary>
        /// Matches table_type without regard to case: "BASE TABLE" gives TABLE, "VIEW" gives VIEW,
        /// and anything else, including the empty string from a NULL, gives UNKNOWN.
        /// </summary>
        public void SetTableType(string tableTypeName)
        {
            switch (tableTypeName.ToLower())
            {
                case "base table":
                    {
                        this.TableType = SqlQueryUtils.SqlTypeEnum.TABLE;
                        break;
                    }
                case "view":
                    {
                        this.TableType = SqlQueryUtils.SqlTypeEnum.VIEW;
                        break;                        
                    }
                default:
                    {
                        this.TableType = SqlQueryUtils.SqlTypeEnum.UNKNOWN;
                        break;
                    }
            }
        }

        public bool QueryMatches(string query)
        {
            return SqlQueryUtils.QueriesMatch(ToQuery(), query);
        }

        public string ToQuery()
        {
            // For schema public and table roads this gives SELECT * FROM "public"."roads"; the
            // double quotes keep mixed-case names as they are stored.
            return string.Format("SELECT * FROM \"{0}\".\"{1}\"", this.Schema, this.Name);
        }

        public override string ToString()
        {
            return string.Format("\"{0}\".\"{1}\"", this.Schema, this.Name);
        }
    }
}
