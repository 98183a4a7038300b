/*
 * A dialog for choosing how CSS is written when saving HTML, reading and writing its choices
 * through the FileHandler property. The caller must set FileHandler before the window loads.
 * Window_Loaded copies the file name and save mode into the controls, and the OK handler writes
 * them back and closes with a true DialogResult. The four radio buttons map to the four
 * CssSaveMode values, and the file name field is enabled only for the two modes that write a
 * separate CSS file.
 */
using System.Windows;
using System.Windows.Controls;
using QuanoRex.Util;


namespace TX_Text_Control_Words_WPF_Ribbon
{
    /// <summary>
    /// Interaction logic for HTMLOptions.xaml
    /// </summary>
	public partial class HTMLOptions : Window
	{
		public HTMLOptions()
		{
			this.InitializeComponent();
		}

        public FileHandler FileHandler { get; set; }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The file name is stored whatever mode is chosen, even when its field is disabled.
            this.FileHandler.CSSFileName = textBoxStylesheetFile.Text;

            // The buttons are tested in order; when none is checked, the fall-through gives
            // CreateCssFile, the mode of the do-not-overwrite button.
            if (radioButtonNoStylesheet.IsChecked == true)
                this.FileHandler.CSSSaveMode = TXTextControl.CssSaveMode.None;
            else if (radioButtonInlineStylesheet.IsChecked == true)
                this.FileHandler.CSSSaveMode = TXTextControl.CssSaveMode.Inline;
            else if (radioButtonSaveInSeparateFile.IsChecked == true)
                this.FileHandler.CSSSaveMode = TXTextControl.CssSaveMode.OverwriteCssFile;
            else
                this.FileHandler.CSSSaveMode = TXTextControl.CssSaveMode.CreateCssFile;

            // A true DialogResult tells the ShowDialog caller the options were accepted.
            DialogResult = true;
            Close();
        }

        private void radioButtonNoStylesheet_Checked(object sender, RoutedEventArgs e)
        {
            EnableFilename(false);
        }

        private void radioButtonInlineStylesheet_Checked(object sender, RoutedEventArgs e)
        {
            EnableFilename(false);
        }

        private void radioButtonSaveInSeparateFile_Checked(object sender, RoutedEventArgs e)
        {
            EnableFilename(true);
        }

        private void radioButtonDoNotOverwrite_Checked(object sender, RoutedEventArgs e)
        {
            EnableFilename(true);
        }

        private void EnableFilename(bool enable)
        {
            labelStylesheetFile.IsEnabled = textBoxStylesheetFile.IsEnabled = enable;
        }

        // When the form is loaded we initialize the form fields from the
        // passed FileHandler instance
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxStylesheetFile.Text = this.FileHandler.CSSFileName;
            // Checking a button here raises its Checked handler, which sets the file name field's
            // enabled state for the loaded mode. A mode with no case leaves every button
            // unchecked.
            switch (this.FileHandler.CSSSaveMode)
            {
                case TXTextControl.CssSaveMode.None:
                    radioButtonNoStylesheet.IsChecked = true;
                    break;
                case TXTextControl.CssSaveMode.Inline:
                    radioButtonInlineStylesheet.IsChecked = true;
                    break;
                case TXTextControl.CssSaveMode.OverwriteCssFile:
                    radioButtonSaveInSeparateFile.IsChecked = true;
                    break;
                case TXTextControl.CssSaveMode.CreateCssFile:
                    radioButtonDoNotOverwrite.IsChecked = true;
                    break;

            }
        }
	}
}
