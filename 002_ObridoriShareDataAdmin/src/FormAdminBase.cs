using System.Data;
using System.Linq;
using System.Windows.Forms;
using Obridor.Shared.Core;
using Obridor.Shared.DbConnection;
using Obridor.iShareData.Lib;

namespace Obridor.iShareData.Admin
{
	/// <summary>
	/// Base of the DataShare admin screens: the change guard, the selected tree node, the hosting
	/// AdminMain and the helpers that read a data source's field list and sample data.
	/// </summary>
	public class FormAdminBase : Form
	{
		/// <summary>
		/// Set while the screen fills its own controls, so their change events mark nothing dirty.
		/// </summary>
		public bool IgnoreChanges { get; set; }

		public TreeNode tnSelected { get; set; }

		public AdminMain CallingForm { get; set; }

		public FormAdminBase()
		{
			// Mono measures its substitute font wider than the designer's, and scaling the hosted
			// screen by that pushes the right-anchored controls past the panel's edge.
			if (System.Type.GetType("Mono.Runtime") != null) AutoScale = false;
		}

		public void SetDirtyTag()
		{
			CallingForm.SetDirtyTag();
		}

		/// <summary>
		/// Column names of a SQL statement on a database.
		/// </summary>
		public string[] getFieldListStandard(IShareDbInfo dbInfo, string sql)
		{
			return dbInfo.GetFieldList(sql);
		}

		/// <summary>
		/// Column names of the first table of an RSS (XML) response.
		/// </summary>
		public string[] getFieldListRSS(string xml)
		{
			DataSet ds = new DataSet();
			return XmlUtils.GetDataSetFromXMLString(xml, ref ds) && ds.Tables.Count > 0 ? getFieldListFromDT(ds.Tables[0]) : new string[0];
		}

		/// <summary>
		/// Column names of a table; none for no table.
		/// </summary>
		public string[] getFieldListFromDT(DataTable dt)
		{
			return dt == null ? new string[0] : dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
		}

		/// <summary>
		/// Sample rows of an internal SQL source, run on the DataShare database.
		/// </summary>
		public DataTable getDataTableIntExc(string sql, ObridorPGDBConnection conn)
		{
			return new IShareDbInfo(conn).GetSampleData(sql);
		}

		/// <summary>
		/// Sample rows of an internal function source, called on the DataShare database with its
		/// parameters' example values.
		/// </summary>
		public DataTable getDataTableIntFn(string name, string fn, ParamCollection paramCollection, ObridorPGDBConnection conn)
		{
			string values = string.Join("~", paramCollection.Cast<ParamDefinition>().Select(p => p.Example));
			return new IShareDbInfo(conn).GetFunctionResult(name, fn, paramCollection, values, true);
		}
	}
}
