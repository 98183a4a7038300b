/*
 * Acts as a row cursor over one DataTable. It captures the row count and column names at
 * construction and keeps a position that the navigation methods hold between 0 and RowCount - 1.
 */
using System.Collections.Generic;
using System.Data;

namespace TX_Text_Control_Words_WPF_Ribbon
{
	class DataTableAdapter
	{
		private int _nTablePos;
		public DataTableAdapter(DataTable table)
		{
			RowCount = _nTablePos = 0;
			DataTable = table;
			ColumnNames = new List<string>();

			if(DataTable == null)
				return;

			// The count is a snapshot, so rows added to the table later are not reachable by
			// navigation.
			RowCount = DataTable.Rows.Count;
			foreach(DataColumn itmCol in DataTable.Columns)
			{
				ColumnNames.Add(itmCol.ColumnName);
			}
		}

		public DataTable DataTable { get; private set; }
		public int RowCount { get; private set; }

		public List<string> ColumnNames { get; private set; }

		public DataRow CurrentRow
		{
			get
			{
				if(DataTable == null)
					return null;

				// An empty or null table gives a null CurrentRow instead of throwing on Rows[0].
				if(RowCount <= 0)
					return null;

				return DataTable.Rows[_nTablePos];
			}
		}

		public void GoToFirstRecord()
		{
			_nTablePos = 0;
		}

		public void GoToPreviousRecord()
		{
			if(_nTablePos > 0)
				_nTablePos--;
		}

		public void GoToNextRecord()
		{
			// With 3 rows, the position stops at 2, so repeated calls stay on the last row.
			if(_nTablePos < RowCount - 1)
				_nTablePos++;
		}

		public void GoToLastRecord()
		{
			_nTablePos = RowCount > 0 ? RowCount - 1 : 0;
		}
	}
}
