using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon;
using BelleNex.TX_Text_Control;
using BelleNex.TX_Text_Control.QuanoRex_Util;
using QuanoRex.Util;
using TXTextControl;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the TS/X Editor. App creates it at start and the tray
    /// shows it, so closing only hides it.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly FileHandler fileHandler = new FileHandler();
        private readonly OCRLanguage ocrLanguage = new OCRLanguage();
        private readonly TextToSpeach textToSpeach = new TextToSpeach();
        private ScanSettings scanSettings;
        // Set while LoadGUIControls selects the current values, so the handlers don't write them back.
        private bool loading;

        public MainWindow()
        {
            InitializeComponent();
        }

        public static string ProductName
        {
            get { return AboutWindow.ProductName; }
        }

        /// <summary>
        /// Fills the ribbon's voice, OCR language and scan setting choices with the current values.
        /// </summary>
        public void LoadGUIControls()
        {
            TextManager tm = TextManager.GetInstance();
            loading = true;
            try
            {
                categoryVoice.ItemsSource = textToSpeach.GetAvailabeLanguages();
                galleryVoice.SelectedItem = textToSpeach.GetActiveTTSVoice();

                menuOCRLanguage.Items.Clear();
                BelleNex.TX_Text_Control.ObservableNodeList languages = ocrLanguage.LoadShortAbbyyListDropDown();
                foreach (BelleNex.TX_Text_Control.Node node in languages)
                {
                    RibbonMenuItem item = new RibbonMenuItem() { Header = node.Title, Tag = node, IsCheckable = true, IsChecked = node.IsSelected, StaysOpenOnClick = true };
                    item.Click += OCRLanguageItem_Click;
                    menuOCRLanguage.Items.Add(item);
                }
                RibbonMenuItem addRemove = new RibbonMenuItem() { Header = tm.GetText("TXT_ADD_REMOVE_LANG") };
                addRemove.Click += delegate { ocrLanguage.AddLanguageToShortListClick(); LoadGUIControls(); };
                menuOCRLanguage.Items.Add(addRemove);
                menuOCRLanguage.Label = languages.ToString();

                scanSettings = new ScanSettings();
                categoryTextSeparator.ItemsSource = new[] { "SCANSET_TEXTSTROKE_TAB", "SCANSET_TEXTSTROKE_ENTER", "SCANSET_TEXTSTROKE_SPACE", "SCANSET_TEXTSTROKE_NOTHING" }.Select(tm.GetText).ToList();
                galleryTextSeparator.SelectedItem = scanSettings.GetActiveTextSeparator();
                categoryFunctionButton.ItemsSource = new[] { "SCANSET_FNBTN_BACKSPACE", "SCANSET_FNBTN_ENTER", "SCANSET_FNBTN_ESCAPE", "SCANSET_FNBTN_NOTHING", "SCANSET_FNBTN_TAB", "SCANSET_FNBTN_PASTETEXT" }.Select(tm.GetText).ToList();
                galleryFunctionButton.SelectedItem = scanSettings.GetActiveFunctionButton();
                categoryCharAndFont.ItemsSource = new[] { "SCANSET_TEXTANDDIGITS", "SCANSET_DIGITS", "SCANSET_OCRA", "SCANSET_E13B", "SCANSET_CMC7", "SCANSET_BARCODE" }.Select(tm.GetText).ToList();
                galleryCharAndFont.SelectedItem = scanSettings.GetActiveCharAndFont();
            }
            finally
            {
                loading = false;
            }
        }

        /// <summary>
        /// Sets the title and the ribbon texts in the current language.
        /// </summary>
        public void UpdateGUI()
        {
            TextManager tm = TextManager.GetInstance();
            Title = string.IsNullOrEmpty(fileHandler.FileName) ? ProductName : ProductName + " - " + Path.GetFileName(fileHandler.FileName);
            groupTTS.Header = tm.GetText("TXT_TTS_TTS");
            comboBoxVoice.Label = tm.GetText("TXT_TTS_SELECT_VOICES_BTN");
            groupOCR.Header = tm.GetText("OCRSET_SELOCRLANG");
            comboBoxTextSeparator.Label = tm.GetText("SCANSET_TEXTSTROKESEP");
            comboBoxFunctionButton.Label = tm.GetText("SCANSET_FNBTN");
            comboBoxCharAndFont.Label = tm.GetText("SCANSET_CHARANDFONT");
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            LoadSettings loadSettings = new LoadSettings();
            textControl1.Load(StreamType.All, loadSettings);
            if (loadSettings.LoadedFile != null)
            {
                fileHandler.FileName = loadSettings.LoadedFile;
                UpdateGUI();
            }
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveDocumentFileDialog saveDialog = new SaveDocumentFileDialog() { FileName = fileHandler.FileName, SelectedFileType = StreamType.RichTextFormat };
            if (saveDialog.ShowDialog() != true)
                return;

            StreamType streamType = saveDialog.SelectedFileType;
            if ((streamType == StreamType.HTMLFormat || streamType == StreamType.CascadingStyleSheet)
                && new HTMLOptions() { Owner = this, FileHandler = fileHandler }.ShowDialog() != true)
                return;

            try
            {
                textControl1.Save(saveDialog.FileName, streamType);
                fileHandler.FileName = saveDialog.FileName;
                UpdateGUI();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ProductName);
            }
        }

        private void PasteSpecial_Click(object sender, RoutedEventArgs e)
        {
            // The dialog needs at least one format to list.
            if (textControl1.GetClipboardFormats().Length == 0)
                return;

            PasteSpecial pasteSpecial = new PasteSpecial() { Owner = this, TextControl = textControl1 };
            if (pasteSpecial.ShowDialog() != true)
                return;

            try
            {
                textControl1.Paste((ClipboardFormat)pasteSpecial.SelectedItem);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ProductName);
            }
        }

        // The editor's document has no print pages: a page is one screen of the editor, and the
        // whole document is one section (GoTo's default MaxSections of 1).
        private void GoTo_Click(object sender, RoutedEventArgs e)
        {
            GoTo goTo = new GoTo() { Owner = this, MaxPages = Math.Max(1, (int)Math.Ceiling(textControl1.ExtentHeight / textControl1.ViewportHeight)) };
            if (goTo.ShowDialog() != true)
                return;

            if (goTo.IsSection)
            {
                textControl1.CaretPosition = textControl1.Document.ContentStart;
                textControl1.ScrollToHome();
            }
            else
            {
                textControl1.ScrollToVerticalOffset((goTo.Number - 1) * textControl1.ViewportHeight);
                textControl1.UpdateLayout();
                textControl1.CaretPosition = textControl1.GetPositionFromPoint(new Point(0, 0), true);
            }
            textControl1.Focus();
        }

        private void InsertTable_Click(object sender, RoutedEventArgs e)
        {
            new InsertTable() { Owner = this, TextControlMain = textControl1 }.ShowDialog();
            textControl1.Focus();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            new Hyperlink() { Owner = this, TextControlMain = textControl1 }.ShowDialog();
            textControl1.Focus();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow() { Owner = this }.ShowDialog();
        }

        private void Speak_Click(object sender, RoutedEventArgs e)
        {
            textToSpeach.SpeakText(textControl1.Selection.IsEmpty
                ? new System.Windows.Documents.TextRange(textControl1.Document.ContentStart, textControl1.Document.ContentEnd).Text
                : textControl1.Selection.Text);
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            textToSpeach.AbortSpeakText();
        }

        private void galleryVoice_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!loading && e.NewValue != null)
                textToSpeach.SetTTSVoice((string)e.NewValue);
        }

        private void OCRLanguageItem_Click(object sender, RoutedEventArgs e)
        {
            RibbonMenuItem item = (RibbonMenuItem)sender;
            ((BelleNex.TX_Text_Control.Node)item.Tag).IsSelected = item.IsChecked;
            ocrLanguage.SetShortAbbyyList();
            menuOCRLanguage.Label = ocrLanguage.GlobalOCRLanguageSource.ToString();
        }

        private void galleryTextSeparator_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!loading && e.NewValue != null)
                scanSettings.SetTextSeparator((string)e.NewValue);
        }

        private void galleryFunctionButton_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!loading && e.NewValue != null)
                scanSettings.SetFunctionButton((string)e.NewValue);
        }

        private void galleryCharAndFont_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!loading && e.NewValue != null)
                scanSettings.SetCharAndFont((string)e.NewValue);
        }
    }
}
