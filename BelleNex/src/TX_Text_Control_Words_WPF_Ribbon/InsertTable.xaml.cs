/*
 * A dialog for choosing a table size, with rows capped at 1000 and a starting size of 2 rows by 5
 * columns. On OK it adds a table of that size to TextControlMain, which the caller must set
 * beforehand, and closes with a true result.
 */
using System.Windows;
using TXTextControl.WPF;

namespace TX_Text_Control_Words_WPF_Ribbon
{
	/// <summary>
	/// Interaction logic for InsertTable.xaml
	/// </summary>
	public partial class InsertTable : Window
	{
		private const int MaxRows = 1000;
        private const int DefaultRows = 2;
        private const int DefaultColumns = 5;

		public InsertTable()
		{
			this.InitializeComponent();
			this.numericUpDownRows.Maximum = MaxRows;
		    this.numericUpDownRows.Value = DefaultRows;
			this.numericUpDownColumns.Value = DefaultColumns;
		}

        public TextControl TextControlMain { get; set; }

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			this.TextControlMain.Tables.Add((int)numericUpDownRows.Value, (int)numericUpDownColumns.Value);
			this.DialogResult = true;
			this.Close();
		}
	}
}
