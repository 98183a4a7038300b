/*
 * Reads an XML file into a DataSet once, at construction, and records its table names. SelectTable
 * wraps a named table in a row cursor, and GetDataSet copies chosen tables into a new DataSet.
 * After Close, both return early.
 */
using System.Data;
using System.Collections.Generic;

namespace TX_Text_Control_Words_WPF_Ribbon
{
	class DataBaseConnection
	{
		private DataSet _ds;

		public DataTableAdapter SelectedTable { get; private set; }

		public List<string> TableNames { get; private set; }
		public List<string> ViewNames { get; private set; }

		public DataBaseConnection(string strXMLFilePath)
		{
			_ds = new DataSet();
			_ds.ReadXml(strXMLFilePath, XmlReadMode.Auto);

			GetTableAndViewNames();
		}

		public void SelectTable(string strTableName)
		{
			if(_ds == null)
				return;

			// The table indexer returns null for an unknown name, which yields an adapter with
			// zero rows and a null CurrentRow.
			SelectedTable = new DataTableAdapter(_ds.Tables[strTableName]);
		}

		public void Close()
		{
			_ds = null;
		}

		private void GetTableAndViewNames()
		{
			TableNames = new List<string>();
			ViewNames = new List<string>();

			if(_ds == null)
				return;

			foreach(DataTable itmTable in _ds.Tables)
			{
				TableNames.Add(itmTable.TableName);
			}
		}

		public DataSet GetDataSet(List<string>	tableNames)
		{
			if(_ds == null)
				return null;

			DataSet ds = new DataSet();

			foreach(string tableName in tableNames)
			{
				if(_ds.Tables.Contains(tableName))
				{
					// Copy is needed because a DataTable can belong to only one DataSet. Names
					// that are not present are skipped silently.
					ds.Tables.Add(_ds.Tables[tableName].Copy());
				}
			}
			return ds;
		}
	}
}
