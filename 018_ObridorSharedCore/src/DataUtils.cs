using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.XPath;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Summary description for DataUtils.
	/// </summary>
	public class DataUtils
	{
		public DataUtils()
		{
		}

        /// <summary>
        /// Determines whether table is presented in source dataset
        /// </summary>
        /// <param name="ds">Source dataset</param>
        /// <param name="dt">Table object</param>
        /// <returns>True if table exists in source dataset</returns>
        public static bool DataTableExists(DataSet ds, DataTable dt)
        {
            //Verify if exists by name
            foreach (DataTable table in ds.Tables)
            {
                // Tables match by name without regard to case, so "Orders" matches "ORDERS". The
                // table objects themselves are not compared.
                if (table.TableName.ToLower() == dt.TableName.ToLower()) return true;
            }

            return false;
        }

        /// <summary>
        /// This method will return the expected data structure for the complet task set.  
        /// </summary>
        /// <param name="rawData">The RAW DataSet</param>
        /// <returns>The ordered, merged and formatted DataSet</returns>
        public DataSet ProcessData(DataSet rawData)
        {
            DataSet ds = new DataSet();

            return ds;
        }

        /// <summary>
        /// Removes DataColumns from DataTable which are not included in list of result fields
        /// </summary>
        /// <param name="finalTable">Table with DataColumns</param>
        /// <param name="resultFields">List of result fields separated by commas</param>
        public static void RemoveUnusedColumns(ref DataTable finalTable, string resultFields)
        {
            // A null table or an empty field list leaves the table unchanged. It does not remove
            // every column.
            if ((finalTable == null) || (resultFields.Length == 0))
                //Nothing to do
                return;

            string[] arrFields = resultFields.Split(",".ToCharArray());
            if (arrFields.Length == 0) return;

            ArrayList auxCollection = new ArrayList();
            foreach (DataColumn dc in finalTable.Columns)
            {
                bool found = false;
                //Lookup fields
                foreach (string strField in arrFields)
                {
                    // A field in the list keeps a column when it equals either the ColumnName or
                    // the Caption, compared with case. Spaces around the commas are not trimmed,
                    // so " Name" does not match "Name".
                    if ((strField == dc.ColumnName) || (strField == dc.Caption))
                    {
                        found = true;
                        break;
                    }
                }

                // Columns are collected here and removed afterwards, because removing a column
                // while enumerating Columns would invalidate the enumerator.
                if (!found) auxCollection.Add(dc);
            }

            //Now delete them
            for (int i = 0; i < auxCollection.Count; i++)
            {
                finalTable.Columns.Remove((DataColumn)auxCollection[i]);
            }
        }


        /// <summary>
        /// This method extract all Column definition not system to a XMLVocument
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <returns>XMLNode iterator</returns>
        public static XPathNodeIterator ExtractColumnNodes(ref DataTable table)
        {
            XPathNodeIterator iterator = null;

            //Create document
            XmlDocument doc = new XmlDocument();

            XmlElement element = doc.CreateElement("Columns");
            doc.AppendChild(element);

            foreach (DataColumn col in table.Columns)
            {
                //Extract node
                if ((col.ExtendedProperties["system"] == null) || (!col.ExtendedProperties["system"].Equals(true)))
                {
                    XmlElement nodeColumn = doc.CreateElement("Column");
                    nodeColumn.InnerText = col.ColumnName;
                    element.AppendChild(nodeColumn);
                }
            }

            // The method returns null rather than an empty iterator when every column is a system
            // column or the table has no columns.
            if (element.SelectNodes("Column").Count > 0)
            {
                //Build navigator
                iterator = doc.CreateNavigator().Select("/Columns");
            }

            return iterator;
        }

		/// <summary>
		/// Merges dtSecond data into dtFirst table based on common field name for both. 
		/// Resulting datatable as same schema as dtFirst.
		/// </summary>
		/// <param name="dtFirst">First datatable (destination table)</param>
		/// <param name="dtSecond">Second datatable(values to be inserted into destination table)</param>
		/// <param name="CommonColumn">The joining column</param>
		/// <returns>Joined table</returns>
		public static DataTable MergeTables(DataTable dtFirst, DataTable dtSecond, string CommonColumn)
		{
			// Clone copies the schema only. The rows of dtFirst are copied below.
			DataTable dtFinal = dtFirst.Clone();
            int numOfColumns = 0;

			// Every dtSecond column whose name is not already in dtFirst becomes an extra column
			// on the result. Columns that share a name with dtFirst keep the dtFirst values.
			for (int colIndex = 0; colIndex<dtSecond .Columns.Count ; colIndex++)
			{
				//adding new columns
				if (!dtFirst .Columns.Contains(dtSecond .Columns[colIndex].ColumnName))
				{
                    //we know that we will get column with exactly same name
					dtFinal.Columns.Add(dtSecond.Columns[colIndex].ColumnName, dtSecond.Columns[colIndex].DataType);
                    numOfColumns++;
				}
			}

            //Get the columns collection
            DataColumn[] dcMCols = new DataColumn[numOfColumns];

            //Now retrieve list of comparing columns
            int currentIndex = 0;
            for (int colIndex = 0; colIndex < dtSecond.Columns.Count; colIndex++)
            {
                //adding new columns
                if (!dtFirst.Columns.Contains(dtSecond.Columns[colIndex].ColumnName))
                {
                    // These DataColumn objects are used only for their names when values are
                    // copied. They are never added to a table.
                    dcMCols[currentIndex++] = new DataColumn(dtSecond.Columns[colIndex].ColumnName, dtSecond.Columns[colIndex].DataType);
                }
            }

			// BeginLoadData turns off notifications, index maintenance and constraints while the
			// rows are bulk-added and updated, until EndLoadData runs.
			dtFinal.BeginLoadData();

			foreach(DataRow dr in dtFirst.Rows)
			{
				dtFinal.Rows.Add(dr.ItemArray);
			}

			// Every dtSecond row is compared with every result row, so the cost is rows(dtSecond)
			// × rows(dtFirst). When several dtSecond rows share one key, the last one wins.
			foreach(DataRow drFirstRows in dtSecond.Rows)
			{
				foreach(DataRow drLinqRows in dtFinal.Rows)
				{
                    // Keys are compared as strings, so the integer 5 and the string "5" match.
                    // DBNull becomes "", so rows with empty keys on both sides also match.
                    if (drLinqRows[CommonColumn].ToString().Equals(drFirstRows[CommonColumn].ToString()))
                    {                        
                        foreach (DataColumn col in dcMCols)
                        {
                            drLinqRows[col.ColumnName] = drFirstRows[col.ColumnName];
                        }
                    }

				}
			} 

			dtFinal.EndLoadData();

			return dtFinal;
		}

		/// <summary>
		/// Merges dtSecond data into dtFirst table based on  linking fields and has a new column name. 
		/// Resulting datatable as same schema as dtFirst.
		/// </summary>
		/// <param name="dtFirst">First datatable (destination table)</param>
		/// <param name="dtSecond">Second datatable(values to be inserted into destination table)</param>
		/// <param name="firstLinkField">Field which links it for the first table</param>
		/// <param name="secondLinkField">Field which links it for the second table</param>
		/// <param name="mergedColumnName">Name of the merged column</param>
		/// <returns>Joined table</returns>
		public static DataTable MergeTables(DataTable dtFirst, DataTable dtSecond, string firstLinkField, string secondLinkField, string mergedColumnName)
		{
			DataTable dtFinal = dtFirst.Clone();
			int numOfColumns = 0;

			for (int colIndex = 0; colIndex<dtSecond .Columns.Count ; colIndex++)
			{
				//adding new columns
				if (!dtFirst .Columns.Contains(dtSecond .Columns[colIndex].ColumnName))
				{
					//we know that we will get column with exactly same name
					dtFinal.Columns.Add(dtSecond.Columns[colIndex].ColumnName, dtSecond.Columns[colIndex].DataType);
					numOfColumns++;
				}
			}

			//Get the columns collection
			DataColumn[] dcMCols = new DataColumn[numOfColumns];

			//Now retrieve list of comparing columns
			int currentIndex = 0;
			for (int colIndex = 0; colIndex < dtSecond.Columns.Count; colIndex++)
			{
				//adding new columns
				if (!dtFirst.Columns.Contains(dtSecond.Columns[colIndex].ColumnName))
				{
					dcMCols[currentIndex++] = new DataColumn(dtSecond.Columns[colIndex].ColumnName, dtSecond.Columns[colIndex].DataType);
				}
			}

			dtFinal.BeginLoadData();

			foreach(DataRow dr in dtFirst.Rows)
			{
				dtFinal.Rows.Add(dr.ItemArray);
			}

			foreach(DataRow drFirstRows in dtSecond.Rows)
			{
				foreach(DataRow drLinqRows in dtFinal.Rows)
				{
					// The link values are compared as strings, in the same way as the
					// single-column overload.
					if (drLinqRows[firstLinkField].ToString().Equals(drFirstRows[secondLinkField].ToString()))
					{                        
						foreach (DataColumn col in dcMCols)
						{
							drLinqRows[col.ColumnName] = drFirstRows[col.ColumnName];
						}
					}

				}
			} 

			dtFinal.EndLoadData();
			// This removes secondLinkField from the result. It exists there only if it was copied
			// in as a new dtSecond column, so a name already in dtFirst is removed from dtFirst's
			// schema. mergedColumnName is never used.
			dtFinal.Columns.Remove(secondLinkField);

			return dtFinal;
		}
        
        /// <summary>
        /// Gets common field for both tables
        /// </summary>
        /// <param name="firstTable">First Table to compare</param>
        /// <param name="secondTable">Second Table to compare</param>
        /// <returns>Common field name for both tables</returns>
        public static string GetCommonField(ref DataTable firstTable, ref DataTable secondTable)
        {
            string commonfield = "";

            // The loop does not stop at the first match. The inner break only ends the scan of
            // secondTable, so the result is the last column of firstTable that also appears in
            // secondTable. It returns "" when there is none.
            foreach(DataColumn dcfield in firstTable.Columns)
            {               
                foreach(DataColumn dctemp in secondTable.Columns)
                {
                    if(dcfield.ColumnName==dctemp.ColumnName)
                    {
                        commonfield = dcfield.ColumnName;
                        break;
                    }
                }
            }

            return commonfield;
        }


        /// <summary>
        /// This methods verifies if the datatable has a datacolumn, and generate a boolean output, true: if it exits, false: if it doesnt exists
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public static bool ColumnExists(DataTable dt, string col)
        {
            foreach (DataColumn dc in dt.Columns)
            {
                // The comparison is exact and case-sensitive, unlike
                // DataColumnCollection.Contains.
                if (object.Equals(dc.ColumnName, col))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Changes the order of fields in datatable according to separated string
        /// </summary>
        /// <param name="destTable"></param>
        /// <param name="fieldsOrder"></param>
        public static void ReorderTableFields(ref DataTable destTable, string fieldsOrder)
        {
            // Tables with zero or one column, and field lists without a comma, are returned
            // unchanged.
            if (fieldsOrder.Length == 0 || destTable == null || destTable.Columns.Count <= 1)
            {
                return;
            }
            string[] result = fieldsOrder.Split(new char[] { ',' });
            if (result.Length <= 1)
            {
                return;
            }
            DataTable dataTable = new DataTable(destTable.TableName);
            foreach (object key in destTable.ExtendedProperties.Keys)
            {
                dataTable.ExtendedProperties.Add(key, destTable.ExtendedProperties[key]);
            }
            // The new column order follows the list. Names missing from the table are skipped, and
            // columns not in the list are dropped. Only name and type are copied, so captions,
            // expressions and constraints are lost.
            for (int i = 0; i < result.Length; i++)
            {
                foreach (DataColumn dataColumn in destTable.Columns)
                {
                    if (dataColumn.ColumnName == result[i])
                    {
                        dataTable.Columns.Add(new DataColumn(dataColumn.ColumnName, dataColumn.DataType));
                        break;
                    }
                }
            }
            foreach (DataRow dataRow in destTable.Rows)
            {
                DataRow dataRow2 = dataTable.NewRow();
                foreach (DataColumn dataColumn2 in destTable.Columns)
                {
                    // Values are copied by name, so the order of destTable's columns here does not
                    // matter.
                    if (dataTable.Columns.Contains(dataColumn2.ColumnName))
                    {
                        dataRow2[dataColumn2.ColumnName] = dataRow[dataColumn2];
                    }
                }
                dataTable.Rows.Add(dataRow2);
            }
            // The caller's reference is replaced with a new table. The old table, and any other
            // references to it, keep the original order.
            destTable = dataTable;
        }
    }
}
