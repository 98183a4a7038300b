/*
 * Dialog that inserts a new link at the editor's selection, or edits the hyperlink or document
 * link already there, using the TextControlMain the caller assigns before the window loads.
 * Window_Loaded prefills the fields from an existing link and lists the editor's document targets.
 * The radio buttons switch that list between the editor and a hidden text control holding a file
 * chosen through buttonChooseFile_Click. Picking a target writes LoadedFile, "#" and its name into
 * the target box. On OK a leading "#" makes an internal document link, and any other target
 * becomes an external hyperlink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TXTextControl;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    /// <summary>
    /// Interaction logic for Hyperlink.xaml
    /// </summary>
    public partial class Hyperlink : Window
    {
        public TXTextControl.WPF.TextControl TextControlMain { get; set; }
        /// <summary>
        /// Path of the file loaded into the hidden control. While it is empty, list picks come out
        /// as "#name" and are treated as targets in the current document.
        /// </summary>
        public string LoadedFile { get; set; }

        public Hyperlink()
        {
            InitializeComponent();
        }

        private void FillTargetsListBox(TXTextControl.WPF.TextControl tx)
        {
            listBoxTargets.Items.Clear();

            // Any exception while reading targets is swallowed, leaving the list with whatever was
            // added before it.
            try
            {            
                foreach (DocumentTarget target in tx.DocumentTargets)
                {
                    listBoxTargets.Items.Add(target.TargetName);
                }
            }
            catch
            {
            }
            
        }

        /// <summary>
        /// Returns the ID of the first target whose name matches exactly, or 0 when none does.
        /// </summary>
        private int GetTargetID(TXTextControl.WPF.TextControl tx, string targetName)
        {
            foreach (DocumentTarget target in tx.DocumentTargets)
            {
                if (target.TargetName == targetName)
                {
                    return target.ID; 
                }
            }
            return 0;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            HypertextLink selectedHl = null;
            DocumentLink selectedDLink = null;

            try
            {
                // Null results mean no link at the selection, so the dialog inserts instead of
                // editing. An exception aborts the dialog and leaves it open.
                selectedHl = TextControlMain.HypertextLinks.GetItem();
                selectedDLink = TextControlMain.DocumentLinks.GetItem();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MainWindow.ProductName);
                return;
            }

            bool isExternal;
            // A target picked from the current document arrives as "#name". The "#" is removed
            // from the text box itself, so the bare name is what GetTargetID looks up. A target
            // from a loaded file looks like "path#name" and goes the external way.
            if (textBoxLinkTarget.Text.StartsWith("#"))
            {
                // internal target
                isExternal = false;
                textBoxLinkTarget.Text = textBoxLinkTarget.Text.Remove(0, 1);
            }
            else
            {
                // external target
                isExternal = true;
            }

            // When both lookups found a link, the hypertext link branch below wins over the
            // document link.
            if (selectedHl == null && selectedDLink == null)
            {
                // insert mode				
                if (isExternal)
                {
                    // insert hyperlink
                    HypertextLink hl = new HypertextLink(textBoxLinkedText.Text, textBoxLinkTarget.Text);

                    TextControlMain.HypertextLinks.Add(hl);
                }
                else
                {
                    // save as docuemnt link

                    // locate the corresponding document target
                    int docTargetID = this.GetTargetID(TextControlMain, textBoxLinkTarget.Text);                    
                    // The new document link points at the target resolved by name; a name with no
                    // match passes ID 0 to GetItem.
                    DocumentLink linkedField = new DocumentLink(textBoxLinkedText.Text, TextControlMain.DocumentTargets.GetItem(docTargetID));
                    TextControlMain.DocumentLinks.Add(linkedField);
                }
            }
            else if (selectedHl != null)
            {
                // edit hyperlink
                selectedHl.Text = textBoxLinkedText.Text;
                selectedHl.Target = textBoxLinkTarget.Text;
            }
            else
            {
                // edit document link
                selectedDLink.Text = textBoxLinkedText.Text;
                selectedDLink.DocumentTarget = TextControlMain.DocumentTargets.GetItem(this.GetTargetID(TextControlMain, textBoxLinkTarget.Text));
            }

            DialogResult = true;
            Close();
        }

        private void radioButtonCurrentPage_Checked(object sender, RoutedEventArgs e)
        {
            // Skipped while no editor has been assigned.
            if (TextControlMain != null)
                FillTargetsListBox(TextControlMain);
        }

        private void radioButtonSelectedFile_Checked(object sender, RoutedEventArgs e)
        {
            // Lists the targets of the file loaded into the hidden control, or nothing when no
            // file has been loaded yet.
            FillTargetsListBox(textControlHidden);
        }

        private void buttonChooseFile_Click(object sender, RoutedEventArgs e)
        {
            
            // load dialog
            LoadSettings ls = new LoadSettings();
            // These flags choose which application field formats are read from the loaded file.
            ls.ApplicationFieldFormat = ApplicationFieldFormat.MSWord | ApplicationFieldFormat.HighEdit | ApplicationFieldFormat.MSWordTXFormFields;

            textControlHidden.Load(StreamType.All, ls);
            // The loaded path becomes the external target and also the prefix for targets picked
            // from that file afterwards.
            textBoxLinkTarget.Text = ls.LoadedFile;
            LoadedFile = ls.LoadedFile;
            
        }

        private void listBoxTargets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no file loaded this gives "#name", which buttonOK_Click treats as internal.
            textBoxLinkTarget.Text = LoadedFile + "#" + listBoxTargets.SelectedItem;
        }

        private void RequiredFields_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both the link text and the target must be non-empty for OK to be enabled.
            _buttonOK.IsEnabled = (textBoxLinkTarget.Text != string.Empty && textBoxLinkedText.Text != string.Empty);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HypertextLink selectedHl = null;
            DocumentLink selectedDLink = null;

            // check if there is a hyperlink a selection belongs to
            try
            {
                // Exceptions are ignored, so both stay null and the dialog opens in insert mode.
                selectedHl = TextControlMain.HypertextLinks.GetItem();
                selectedDLink = TextControlMain.DocumentLinks.GetItem();
            }
            catch
            {
            }

            // An existing hyperlink locks the dialog to the file side. Checking that radio button
            // fills the list from the hidden control, but the list is refilled from the editor
            // further down.
            if (selectedHl != null)
            {
                textBoxLinkedText.Text = selectedHl.Text;
                textBoxLinkTarget.Text = selectedHl.Target;
                radioButtonCurrentPage.IsEnabled = false;
                radioButtonSelectedFile.IsChecked = true;
            }
            else if (selectedDLink != null)
            {
                textBoxLinkedText.Text = selectedDLink.Text;
                textBoxLinkTarget.Text = selectedDLink.DocumentTarget.TargetName;
                radioButtonCurrentPage.IsChecked = true;
                radioButtonSelectedFile.IsEnabled = false;
            }

            _buttonOK.IsEnabled = (textBoxLinkedText.Text != string.Empty && textBoxLinkTarget.Text != string.Empty);

            // fill the targets list box with the 
            // document targets in the editor
            this.FillTargetsListBox(TextControlMain);

            // Pushes the hidden control far off to the left, so it can hold a loaded document
            // without showing.
            textControlHidden.Margin = new Thickness(-9999, 0, 0, 0);
            // Reset so that targets picked from the current document come out as "#name" and count
            // as internal on OK.
            LoadedFile = "";
        }
    }
}
