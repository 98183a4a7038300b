/*
 * Shows the clipboard formats offered by the assigned TextControl in a list box when the window
 * loads, with the first one preselected. Each selection change copies the choice into SelectedItem
 * and shows a matching description. OK closes the dialog with DialogResult true, and the caller
 * then reads SelectedItem.
 */
using System.Windows;
using System.Windows.Controls;
using TXTextControl.WPF;
using TXTextControl;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    public partial class PasteSpecial : Window
    {
        /// <summary>
        /// Must be assigned before the window loads, since FillListBox reads the formats from it.
        /// </summary>
        public TextControl TextControl { get; set; }
        /// <summary>
        /// Read by the caller after the dialog closes.
        /// </summary>
        public object SelectedItem { get; private set; }

        public PasteSpecial()
        {
            this.InitializeComponent();

            this.TextControl = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.FillListBox();
        }

        private void FillListBox()
        {
            foreach (ClipboardFormat clipboardFormat in this.TextControl.GetClipboardFormats())
            {
                this.lbxPasteAs.Items.Add(clipboardFormat);
            }

            // Selects the first format in both places, so SelectedItem holds a value even if the
            // user never changes the selection; this assumes at least one format was listed.
            this.lbxPasteAs.SelectedItem = 
                this.SelectedItem = 
                this.lbxPasteAs.Items[0];
        }

        private string GetClipboardFormatDescription()
        {
            //descriptions based on the .NET documentation.

            string description = "";

            // Matches on the item's ToString text; any name not listed shows "-".
            switch (this.SelectedItem.ToString())
            {
                case "HTMLFormat":
                    description = "Specifies HTML format (Hypertext Markup Language).";
                    break;
                case "Image":
                    description = "Specifies an image.";
                    break;
                case "PlainText":
                    description = "Specifies unformatted text.";
                    break;
                case "RichTextFormat":
                    description = "Specifies RTF format (Rich Text Format).";
                    break;
                case "TXTextControlFormat":
                    description = "Specifies formatted text in the internal TX Text Control format.";
                    break;
                case "TXTextControlImage":
                    // The \r\n sequences break the text across lines in the description label.
                    description = "Specifies an image including information about how the image is \r\npositioned in the document (inline or geometrically positioned).";
                    break;
                case "TXTextControlTextframe":
                    description = "Specifies a TX Text Control textframe including its contents. The \r\nclipbord also contains information about how the textframe is \r\npositioned in the document (inline or geometrically positioned).";
                    break;
                default :
                    description = "-";
                    break;

            }
            return description;
        }

        private void lbxPasteAs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = this.lbxPasteAs.SelectedItem;
            this.lblDescription.Content = this.GetClipboardFormatDescription();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
