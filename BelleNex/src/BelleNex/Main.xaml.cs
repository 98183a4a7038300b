/*
 * Runs the main ribbon window of a rich-text editor whose text lives in a Windows Forms
 * RichTextBox (rtfEdit), with file open and save, text-to-speech, translation and a right-click
 * menu around it. The constructor builds the window in a set order. It collapses the translation
 * rows, fills the voice list and language codes, adds the profile, email and other panels hidden,
 * and wires the WinForms context menu. Selection events cache the selected text in
 * richtextbox_selected_text, which the translate handlers read later. Voice choice flows from the
 * ribbon gallery through SetInstalledTTSVocies into Settings.CurAppSettings and
 * App.TheWindow.GlobalTTSVoice. The tts_changed flag tells UpdateTTSDropDown to bring the combo
 * box back in line with those settings. Tab and button handlers switch between panels by changing
 * grid row heights and Visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Diagnostics;
using System.Windows.Media.Effects;
using System.Drawing;
using System.Windows.Ink;

using System.Threading;

using System.Windows.Input;
using System.Xml.Linq;


using System.Text.RegularExpressions;
using System.Xml;


using System.Text;

using System.ServiceModel;
using System.IO;

using System.ComponentModel;
using System.Data;
using System.Management;
using System.Net;
using System.Net.Sockets;

using SVOX;
using System.Drawing.Printing;
using System.Security.Permissions;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using QuanoRex.Util;
using System.Collections;
using System.Windows.Forms.Integration;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Xml.Serialization;
using System.Net.Mail;
using BelleNex.GUI_logic;
using BelleNex.Util;
using Google.Apis.Translate.v2;
using Google.Apis.Services;
using System.Windows.Forms;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using TextBox = System.Windows.Forms.TextBox;




namespace BelleNex
{
    /// <summary>
    /// Interaktionslogik für Main.xaml
    /// </summary>
    public partial class Main : RibbonWindow
    {
        //variables for text manupulation, translate, text of speech and dialog
        private RibbonGallery source;
        /// <summary>
        /// Last selection copied out of rtfEdit by either selection handler; it is the input for
        /// every translate request, so it stays null until the user first selects something.
        /// </summary>
        private string richtextbox_selected_text;
        /// <summary>
        /// Display name of the voice last picked in the tts gallery, as passed to
        /// SetInstalledTTSVocies.
        /// </summary>
        private string selectedTTS;
        /// <summary>
        /// Source and target codes from the translate galleries. Both start null, and TranslateText
        /// receives them joined as "from|to", e.g. "de|en".
        /// </summary>
        private string selected_translate_from;
        private string selected_translate_to;
        /// <summary>
        /// Path of the last file opened through Open_Click; only that handler sets it.
        /// </summary>
        private string print_path;
        /// <summary>
        /// Dirty flag for the voice combo box. GetInstalledTTSVocies and SetInstalledTTSVocies set
        /// it, and UpdateTTSDropDown clears it once the selection has been synced.
        /// </summary>
        public bool tts_changed;
        private System.Windows.Forms.ContextMenuStrip rightClickMenu; 
        private System.Windows.Forms.ToolStripMenuItem rightClickMenuItem_Copy; 
        private System.Windows.Forms.ToolStripMenuItem rightClickMenuItem_Cut; 
        private System.Windows.Forms.ToolStripMenuItem rightClickMenuItem_Paste; 
        private System.Windows.Forms.ToolStripMenuItem rightClickMenuItem_Translate; 


        /// <summary>
        /// Backing store filled once by PopulateLanguageList; the constructor must call that before
        /// it reads LanguageList.
        /// </summary>
        private List<LanguageTTS> langList = new List<LanguageTTS>();

        // expose it as a bindable property
        internal List<LanguageTTS> LanguageList
        {
            // Sorts by display name and returns a new list on each read, so the list order differs
            // from the insertion order in PopulateLanguageList.
            get
            {
                return langList.OrderBy(l => l.lang).ToList();
            }
        }

        //only for shortcut helping
        private ProfileManagerControl profileUserControl = new ProfileManagerControl();
        /// <summary>
        /// These panels are created once and kept for the window's life; the handlers below only
        /// toggle their Visibility instead of recreating them.
        /// </summary>
        private SupportEmail emailUserControl = new SupportEmail();
        private MyQuanoRexControl myQuanoRexUserControl = new MyQuanoRexControl();

        

        /// <summary>
        /// Shared by TranslateText, which stores a "from|to" pair here, and DetectSourceLanguage,
        /// which stores a bare target code.
        /// </summary>
        private String translate_To = "";

       /// <summary>
       /// Step order matters here: PopulateLanguageList must run before the loop over LanguageList,
       /// or no codes are added; the user controls must be placed before they are hidden; and the
       /// context menu must exist before the first right-click reaches ShowRightClickMenu. Rows 2
       /// to 4 start at zero height so the translation area stays invisible until
       /// handleTranslateClick opens it.
       /// </summary>
       public Main()
        {
            //initialize all components
            InitializeComponent();
            


            //every opening operation for smootheness
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.row2.Height = new GridLength(0,GridUnitType.Pixel);
            this.row3.Height = new GridLength(0, GridUnitType.Pixel);
            this.row4.Height = new GridLength(0, GridUnitType.Pixel);
            // Sets the wave-out level for both channels before the slider gets its starting value.
            WindowsMedia.WaveOutSetVolume(IntPtr.Zero, 0x70267026);
            volumeSlider.Value = 5;
            GetInstalledTTSVocies();
            Thread.Sleep(500);
            try
            {
                // The visual-state update runs inside a try with an empty catch, so a failure in
                // any of its steps during construction does not stop the window from opening.
                UpdateVisualState();
            }
            catch
            {
                
            }

            PopulateLanguageList();
            // Adds only the language codes, in the order of the display names. For example, "nl"
            // (Dutch) comes before "en" (English), and "de" (German) comes after "fi" (Finnish).
            foreach (LanguageTTS lang in LanguageList)
            {
                this.translate_to.Items.Add(lang.langCode);
            }


            contentPlaceHolderSettings.Children.Add(profileUserControl);
            contentPlaceHolderHelp.Children.Add(emailUserControl);
            contentPlaceHolderHelp.Children.Add(myQuanoRexUserControl);

            profileUserControl.Visibility = Visibility.Hidden;
            emailUserControl.Visibility = Visibility.Hidden;
            myQuanoRexUserControl.Visibility = Visibility.Hidden;


            // The editor is a Windows Forms control, so its right-click menu is a WinForms
            // ContextMenuStrip instead of a WPF ContextMenu. The English captions given here are
            // replaced with localized text each time the menu opens.
            rightClickMenu = new System.Windows.Forms.ContextMenuStrip();
            rightClickMenuItem_Copy = new System.Windows.Forms.ToolStripMenuItem("Copy", global::BelleNex.Properties.Resources.Copy16);
            rightClickMenuItem_Cut = new System.Windows.Forms.ToolStripMenuItem("Cut", global::BelleNex.Properties.Resources.Cut16);
            rightClickMenuItem_Paste = new System.Windows.Forms.ToolStripMenuItem("Paste", global::BelleNex.Properties.Resources.Paste32);
            rightClickMenuItem_Translate = new System.Windows.Forms.ToolStripMenuItem("Translate", global::BelleNex.Properties.Resources.Translate40x40png);
            // contextMenuRightClick

            rightClickMenuItem_Copy.Click += new EventHandler(rightClickMenuItem_Copy_Click);
            rightClickMenuItem_Cut.Click += new EventHandler(rightClickMenuItem_Cut_Click);
            rightClickMenuItem_Paste.Click += new EventHandler(rightClickMenuItem_Paste_Click);
            rightClickMenuItem_Translate.Click += new EventHandler(rightClickMenuItem_Translate_Click);

            // Now assign menu items to the context menus. Note this may be done in the GUI itself, but doing them here for completeness.
            rightClickMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rightClickMenuItem_Copy,
            this.rightClickMenuItem_Cut,
            this.rightClickMenuItem_Paste,
            this.rightClickMenuItem_Translate});
            this.rightClickMenu.Name = "contextMenuRightClick";
            this.rightClickMenu.Size = new System.Drawing.Size(190, 70);
        }

        #region Open/SaveAs-Methoden

        //Open a file
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            String path = "";

            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // The filter still offers "All Files"; the file's contents are always assigned to the
            // Rtf property whatever the extension.
            dlg.DefaultExt = ".rtf"; ;
            dlg.Filter = "Text documents (.rtf)|*.rtf|All Files|*.*";
            Nullable<bool> result = dlg.ShowDialog();
            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                path = dlg.FileName;
                // Set only when the dialog returns true, so cancelling leaves the earlier path in
                // place.
                print_path = path;
            }

            if (path != "")
            {
                try
                {

                    // Reads the whole file as one string and hands it to the Rtf setter, which
                    // parses it as RTF. Any read or parse exception is caught and ignored.
                    rtfEdit.Rtf = System.IO.File.ReadAllText(path);
                }

                catch { }
            }


        }
        //Save a file
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Save always goes through the Save As dialog; no current file path is remembered for
            // saving.
            Save_as_Click(sender, e);
        }

        //Prints a file
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {

                using (PrintPreviewDialog printPreviewDialog1 = new PrintPreviewDialog())
                {
                }
            
            }

            catch { }

        }

        

        //save as...
        private void Save_as_Click(object sender, RoutedEventArgs e)
        {
            String fileName = "";
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = "rtf";
            // With DefaultExt "rtf", a name typed without an extension gets ".rtf" added, so it is
            // saved as rich text below.
            dlg.AddExtension = true;
            // CreatePrompt makes the dialog ask for confirmation before it creates a file that
            // does not exist yet.
            dlg.CreatePrompt = true;

            dlg.Filter = "Text documents (.rtf)|*.rtf|All Files|*.*";

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results

            if (result == true)
            {
                // Save document

                fileName = dlg.FileName;
            }

            if (fileName != "")
            {
                // The format follows the final extension. "Notes.RTF" is saved as rich text
                // because the compare ignores case, while "notes.txt" is saved as plain text with
                // all formatting dropped.
                string ext = Path.GetExtension(fileName);
                if (string.Equals(".rtf", ext, StringComparison.OrdinalIgnoreCase))
                {

                    rtfEdit.SaveFile(fileName,RichTextBoxStreamType.RichText);

                }
                else
                {
                    rtfEdit.SaveFile(fileName, RichTextBoxStreamType.PlainText);

                }
            }


        }

        #endregion

        #region Visual State


        /// <summary>
        /// Called on every WPF selection change and once from the constructor, so each step must
        /// work with no selection and with an empty document.
        /// </summary>
        public void UpdateVisualState()
        {

            this.UpdateToggleButtonState();
            this.UpdateSelectionListType();
            this.UpdateSelectedFontFamily();
            this.UpdateSelectedFontSize();
            this.UpdateTTSDropDown();
        }

        /// <summary>
        /// Does nothing unless tts_changed is set. TtsVoiceGlobal "-1" means no voice, so the combo
        /// shows the quiet entry. A value equal to the download caption selects that entry. Any
        /// other value selects App.TheWindow.GlobalTTSVoice.Name_en. All exceptions are swallowed,
        /// and tts_changed stays true if the assignment throws.
        /// </summary>
        private void UpdateTTSDropDown()
        {
            try
            {


                if (tts_changed)
                {
                    if (Settings.CurAppSettings.TtsVoiceGlobal.Equals("-1"))
                    {
                        this.tts_combobox.SelectedItem = TextManager.GetInstance().GetText("TXT_TTS_QUIET");
                        tts_changed = false;
                    }
                    else if (Settings.CurAppSettings.TtsVoiceGlobal.Equals(TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN"))) {

                        this.tts_combobox.SelectedItem = TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN");
                        tts_changed = false;
                    }
                    else
                    {
                        this.tts_combobox.SelectedItem = App.TheWindow.GlobalTTSVoice.Name_en;
                        tts_changed = false;
                    }

                }
            }
            catch
            { 
            }
        }

        private void UpdateToggleButtonState()
        {
            UpdateItemCheckedState(this._btnBold, TextElement.FontWeightProperty, FontWeights.Bold);
            
            UpdateItemCheckedState(this._btnItalic, TextElement.FontStyleProperty, FontStyles.Italic);
            UpdateItemCheckedState(this._btnUnderline, Inline.TextDecorationsProperty, TextDecorations.Underline);
            UpdateItemCheckedState(this._btnAlignLeft, Block.TextAlignmentProperty, TextAlignment.Left);
            UpdateItemCheckedState(this._btnAlignCenter, Block.TextAlignmentProperty, TextAlignment.Center);
            UpdateItemCheckedState(this._btnAlignRight, Block.TextAlignmentProperty, TextAlignment.Right);
            UpdateItemCheckedState(this._btnAlignJustify, Block.TextAlignmentProperty, TextAlignment.Right);
        }

        private void UpdateItemCheckedState(System.Windows.Controls.Primitives.ToggleButton button, DependencyProperty formattingProperty, Object expectedValue)
        {
           
            }

        private void UpdateSelectionListType()
        {
        }

        private void UpdateSelectedFontFamily()
        {
   
            }

        private void UpdateSelectedFontSize()
        {
            
        }

        #endregion




        #region Editor-Formatting

        private void ApplyPropertyValueToSelectedText(DependencyProperty formattingProperty, Object value)
        {
        }

        #endregion


        #region Text translation





        #endregion



        #region Ribbon-Events

        /// <summary>
        /// Shared handler for several ribbon galleries. It tells them apart by the Name of the
        /// event's original source and ignores events that did not come from a RibbonGallery. The
        /// gallery is also kept in the source field.
        /// </summary>
        private void SelectionChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
           
            source = e.OriginalSource as RibbonGallery;
            if (source == null)
            {
                return;
            }

            switch (source.Name)
            {
                //select a TTS voice
                case("tts_combobox"):
                    // The play button is disabled while nothing is selected or the quiet entry is
                    // shown, so speech cannot start without a voice.
                    if (comboBoxTTS.SelectionBoxItem == null || ((string)comboBoxTTS.SelectionBoxItem).Equals(TextManager.GetInstance().GetText("TXT_TTS_QUIET")))
                    {
                        this.btn_tts_play.IsEnabled = false;
                    }
                    else
                    {
                        this.btn_tts_play.IsEnabled = true;
                    }

                    // The install entry is recognised by its CommandParameter, not by its caption.
                    // Every other item is treated as a voice name and passed to
                    // SetInstalledTTSVocies.
                    if (source.CommandParameter.Equals("Get free Voice"))
                    {
                        App.TheWindow.OpenFreeTTSVoiceInstaller();
                    }
                    else
                    {
                        selectedTTS = source.SelectedItem.ToString();
                        SetInstalledTTSVocies(selectedTTS);
                    }
                break;

                //selection of the source language for translate

                case ("translate_combobox_from"):
                // Uses ToString of the gallery item, which assumes the items are plain strings
                // such as the language codes.
                selected_translate_from = source.SelectedItem.ToString();
                    break;
                //selection of the target language for translate
                case ("translate_combobox_to"):
                    selected_translate_to = source.SelectedItem.ToString();
                    break;
                    
                    


            }
            
        }
        #endregion



        #region Property-Changed-Events


        /// <summary>
        /// Builds a new array on each read; MainWindow_Loaded binds it once as the font-size list.
        /// It runs in fine steps of 0.5 at small sizes and coarser steps of up to 8 points at large
        /// sizes.
        /// </summary>
        public Double[] FontSizes
        {
            get
            {
                return new Double[] { 3, 4, 5, 6, 6.5,7, 7.5, 8, 8.5,9, 9.5, 10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 15, 16, 17, 18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 48, 52, 56, 60, 64, 68, 72, 76, 80, 88, 96, 104, 112, 120, 128, 136, 144 };
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Filled on Loaded, after the XAML elements exist, instead of in the constructor.
            this._fontFamily.ItemsSource = Fonts.SystemFontFamilies;
            this._fontSize.ItemsSource = this.FontSizes;

        }

        /// <summary>
        /// Cancels the close and only hides the window. The Main instance, its text and its
        /// settings stay in memory and can be shown again.
        /// </summary>
        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Takes the first newly added item and casts it directly, so this handler expects
            // AddedItems to hold at least one FontFamily.
            FontFamily selectedFont = (FontFamily)e.AddedItems[0];
            this.ApplyPropertyValueToSelectedText(TextElement.FontFamilyProperty, selectedFont);
        }


        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change with no added item makes AddedItems[0] throw; the empty catch
            // ignores that case.
            try
            {
                this.ApplyPropertyValueToSelectedText(TextElement.FontSizeProperty, e.AddedItems[0]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// WPF-side selection handler. It refreshes the ribbon state, including the voice combo
        /// sync, and then caches the selected text of rtfEdit for the translate handlers.
        /// </summary>
        private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateVisualState();
            richtextbox_selected_text = rtfEdit.SelectedText;
        }



        private void MenuItem_translate_Click(object sender, RoutedEventArgs e)
        {
            // Sends the cached selection with a pair such as "de|en". If no source language was
            // picked yet, the pair becomes "|en".
            String only_used_language_pair = selected_translate_from + "|" + selected_translate_to;
            TranslateText(richtextbox_selected_text, only_used_language_pair);
        }

        private void franklin_click(object sender, RoutedEventArgs e)
        {
         
            handleTranslateClick();
 
        }


        /// <summary>
        /// Opens the translation area by giving rows 2 and 3 heights of 50 and 200 pixels;
        /// btntranslate_back_Click and the tab handlers set them back to zero.
        /// </summary>
        private void handleTranslateClick()
        {
            
            this.row2.Height = new GridLength(50, GridUnitType.Pixel);
            this.row3.Height = new GridLength(200, GridUnitType.Pixel);
   
        }

        private void btntranslate_back_Click(object sender, RoutedEventArgs e)
        {
            this.row2.Height = new GridLength(0, GridUnitType.Pixel);
            this.row3.Height = new GridLength(0, GridUnitType.Pixel);
           
        }


        /// <summary>
        /// Appends to the existing items without clearing them, so callers that refill must clear
        /// first, as comboBoxTTS_DropDownOpened does. With two installed voices the list becomes
        /// [quiet, voice1, voice2, download]. With none it is only [download], because the quiet
        /// entry is added only when at least one voice exists.
        /// </summary>
        private void GetInstalledTTSVocies()
        {
            
            try
            {


                IList<VoiceInfo> availableTTSVoices = SVOXWrapper.GetInstalledVoices();

                if (availableTTSVoices.Count > 0)
                {
                    this.tts.Items.Add(TextManager.GetInstance().GetText("TXT_TTS_QUIET"));
                }

                foreach (VoiceInfo availableTtsVoice in availableTTSVoices)
                {
                    this.tts.Items.Add(availableTtsVoice.getReadableName());
                }

                this.tts.Items.Add(TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN"));
                // Marks the combo for syncing on the next UpdateTTSDropDown call so it shows the
                // stored voice rather than nothing.
                tts_changed = true;
            }
            catch (Exception ex)
            {
                // On failure the exception is only written to the console, and the list keeps
                // whatever was added before the exception.
                Console.WriteLine("tts voice load: " + ex.ToString());

            }

        }
        /// <summary>
        /// Maps a display name back to settings. The quiet entry stores "-1" and clears the global
        /// voice. The download entry only opens the download URL and returns with the settings
        /// unchanged. Any other name is matched against the installed voices' readable names.
        /// </summary>
        public void SetInstalledTTSVocies(string voiceName)
        {
            if (voiceName.Equals(TextManager.GetInstance().GetText("TXT_TTS_QUIET")))
            {
                Settings.CurAppSettings.TtsEnabledGlobal = false;
                Settings.CurAppSettings.TtsVoiceGlobal = "-1";
                App.TheWindow.GlobalTTSVoice = null;
                tts_changed = true;
                return;

            }
            else
            {
                if (voiceName.Equals(TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN")))
                {
                    // The URL is read from the text resources and started as a process, which
                    // opens it in the default handler for that address.
                    Process.Start(TextManager.GetInstance().GetText("URL_TTS_DOWNLOAD_VOICES"));
                    return;
                }
                else
                {
                    IList<VoiceInfo> availableTTSVoices = SVOXWrapper.GetInstalledVoices();
                    // The loop does not stop at the first match, so if two voices share a readable
                    // name the last one wins.
                    foreach (VoiceInfo availableTtsVoice in availableTTSVoices)
                    {
                        if (availableTtsVoice.getReadableName().Equals(voiceName))
                        {
                            Settings.CurAppSettings.TtsVoiceGlobal = availableTtsVoice.Id;
                            App.TheWindow.GlobalTTSVoice = availableTtsVoice;
                        }
                    }
                }

        }

            // Reached for any name other than the two special entries, even when no installed
            // voice matched. In that case TTS is enabled while TtsVoiceGlobal and GlobalTTSVoice
            // keep their earlier values.
            Settings.CurAppSettings.TtsEnabledGlobal = true;
            tts_changed = true;




        }


        #endregion

        #region Google API methodes


        /// <summary>
        /// The path depends on the word count, where a word is any run of non-whitespace. Zero
        /// words return "" at once. One word is fetched with WebClient, and the result is written
        /// into _richTextBox2 and returned. Two or more words open the translate page in a WinForms
        /// WebBrowser, and "" is returned.
        /// </summary>
        public String TranslateText(String input, String languagePair)
        {
            String translation = "";
            if (CountWords(input) < 1)
            {
                return translation;
            }
            if (CountWords(input) == 1)
            {

                string url = string.Format("http://www.google.com/translate_t?hl=en&ie=UTF8&text={0}&langpair={1}", WebUtility.UrlEncode(input), languagePair);
                WebClient webClient = new WebClient();
                webClient.Encoding = System.Text.Encoding.UTF8;
                try
                {
                    // A failed request leaves translation empty, so the steps below produce "" and
                    // the result box is cleared.
                    translation = webClient.DownloadString(url);
                }
                catch (WebException)
                {
                }



                // Cuts out the text between the span tag's closing ">" and "</span>". For example,
                // '<span title="hello">Hallo</span>' becomes 'hello">Hallo</span>', then
                // 'Hallo</span>', then 'Hallo'. When no span is found, translation is already "",
                // and IndexOf(">") + 1 gives 0, so the next Substring keeps it empty.
                int spanStart = translation.IndexOf("<span title=\"");
                translation = spanStart < 0 ? "" : translation.Substring(spanStart + "<span title=\"".Length);
                translation = translation.Substring(translation.IndexOf(">") + 1);
                int spanEnd = translation.IndexOf("</span>");
                translation = spanEnd < 0 ? "" : translation.Substring(0, spanEnd);

                // The result box is cleared first so each single-word result replaces the previous
                // one instead of adding to it.
                _richTextBox2.Document.Blocks.Clear();

                _richTextBox2.AppendText(translation.Trim());
                translation = translation.Trim();
            }
            else // for "longtext" translations.
            {
                System.Windows.Forms.WebBrowser webBrowser = new System.Windows.Forms.WebBrowser();

                // The pair is also saved in translate_To, which DetectSourceLanguage overwrites
                // with a bare target code.
                translate_To = languagePair;
                string url = string.Format("http://www.google.com/translate_t?hl=en&ie=UTF8&text={0}&langpair={1}", WebUtility.UrlEncode(input), translate_To);

                webBrowser.GoToWebpage(url);
                webBrowser.Show();
                


            }


            return translation;
        }

        //translate only used by the little blinking button
        private String DetectSourceLanguage()
        {
            String generalDetectedLanguage = "";
            // Asks the Translation API to translate the cached selection into the language shown
            // in comboBoxTTSTo, and uses only the source language it detects. Execute blocks until
            // the response arrives, and the first translation's detected language is returned, or
            // "" if none came back.
            var service = new TranslateService(new BaseClientService.Initializer { ApiKey = GetApiKey() });

            var input = new[] { richtextbox_selected_text };
            translate_To = this.comboBoxTTSTo.SelectionBoxItem.ToString();
            var translate = service.Translations.List(input, translate_To);

            var existingTranslation = translate.Execute();

            if (existingTranslation.Translations != null && existingTranslation.Translations.Count > 0)
            {
                generalDetectedLanguage = existingTranslation.Translations[0].DetectedSourceLanguage.ToString();

            }

            return generalDetectedLanguage;
        }

        static string GetApiKey() //YourApiKeyValue need to be replaced
        {
        
            return "YOUR_API_KEY";
        }


        /// <summary>
        /// A null string counts as zero words. "hello  world\n" counts as 2 because each run of
        /// non-whitespace is one match.
        /// </summary>
        public static int CountWords(string s)
        {
            int count = 0;
            if (s != null)
            {
                count = Regex.Matches(s, @"[\S]+").Count;
            }
            return count;
        }

        /// <summary>
        /// Appends to langList without clearing it, so a second call would add every language
        /// again.
        /// </summary>
        private void PopulateLanguageList()
        {
         

            langList.Add(new LanguageTTS() { lang = "Arabic", langCode = "ar" });
            langList.Add(new LanguageTTS() { lang = "Chinese Simplified", langCode = "zh-CN" });
            langList.Add(new LanguageTTS() { lang = "Chinese Traditional", langCode = "zh-TW" });
            langList.Add(new LanguageTTS() { lang = "Czech", langCode = "cs" });
            langList.Add(new LanguageTTS() { lang = "Danish", langCode = "da" });
            langList.Add(new LanguageTTS() { lang = "German", langCode = "de" });
            langList.Add(new LanguageTTS() { lang = "English", langCode = "en" });
            langList.Add(new LanguageTTS() { lang = "Estonian", langCode = "et" });
            langList.Add(new LanguageTTS() { lang = "Finnish", langCode = "fi" });
            langList.Add(new LanguageTTS() { lang = "Dutch", langCode = "nl" });
            langList.Add(new LanguageTTS() { lang = "Greek", langCode = "el" });
            langList.Add(new LanguageTTS() { lang = "Hebrew", langCode = "he" });
            langList.Add(new LanguageTTS() { lang = "Haitian Creole", langCode = "ht" });
            langList.Add(new LanguageTTS() { lang = "Hindi", langCode = "hi" });
            langList.Add(new LanguageTTS() { lang = "Hungarian", langCode = "hu" });
            langList.Add(new LanguageTTS() { lang = "Icelandic", langCode = "is" });
            langList.Add(new LanguageTTS() { lang = "Indonesian", langCode = "id" });
            langList.Add(new LanguageTTS() { lang = "Italian", langCode = "it" });
            langList.Add(new LanguageTTS() { lang = "Japanese", langCode = "ja" });
            langList.Add(new LanguageTTS() { lang = "Korean", langCode = "ko" });
            langList.Add(new LanguageTTS() { lang = "Lithuanian", langCode = "lt" });
            langList.Add(new LanguageTTS() { lang = "Latvian", langCode = "lv" });
            langList.Add(new LanguageTTS() { lang = "Norwegian", langCode = "no" });
            langList.Add(new LanguageTTS() { lang = "Polish", langCode = "pl" });
            langList.Add(new LanguageTTS() { lang = "Portuguese", langCode = "pt" });
            langList.Add(new LanguageTTS() { lang = "Romanian", langCode = "ro" });
            langList.Add(new LanguageTTS() { lang = "Spanish", langCode = "es" });
            langList.Add(new LanguageTTS() { lang = "Russian", langCode = "ru" });
            langList.Add(new LanguageTTS() { lang = "Slovak", langCode = "sk" });
            langList.Add(new LanguageTTS() { lang = "Slovene", langCode = "sl" });
            langList.Add(new LanguageTTS() { lang = "Swedish", langCode = "sv" });
            langList.Add(new LanguageTTS() { lang = "Thai", langCode = "th" });
            langList.Add(new LanguageTTS() { lang = "Turkish", langCode = "tr" });
            langList.Add(new LanguageTTS() { lang = "Ukranian", langCode = "uk" });
            langList.Add(new LanguageTTS() { lang = "Vietnamese", langCode = "vi" });
          
        }
        #endregion

        /// <summary>
        /// Same behaviour as MenuItem_translate_Click: the cached selection with the "from|to" pair
        /// from the two galleries.
        /// </summary>
        private void btnTranslate_Click(object sender, RoutedEventArgs e)
        {
            String only_used_language_pair = selected_translate_from + "|" + selected_translate_to;
            TranslateText(richtextbox_selected_text, only_used_language_pair);
        }

        /// <summary>
        /// Rebuilds the voice list each time the drop-down opens, so voices installed while the
        /// window is open appear. Without the Clear every entry would be duplicated.
        /// </summary>
        private void comboBoxTTS_DropDownOpened(object sender, EventArgs e)
        {
            this.tts.Items.Clear();
            GetInstalledTTSVocies();
        }



        /// <summary>
        /// The checks run later through the Dispatcher at Normal priority, after the current event
        /// finishes. Speech starts only if a voice entry is selected in the combo and the stored
        /// setting is neither "-1" nor the download caption.
        /// </summary>
        private void btn_tts_play_click(object sender, RoutedEventArgs e)
        {

            GenDelegate _delegate;
            _delegate = new GenDelegate(delegate()
            {


                //when user didn't install voices
                TextManager _txtManager = TextManager.GetInstance();
                if (this.comboBoxTTS.SelectionBoxItem == null || (this.comboBoxTTS.SelectionBoxItem is string && (
                    ((string)this.comboBoxTTS.SelectionBoxItem).Equals(_txtManager.GetText("TXT_TTS_DOWNLOAD_VOICES_BTN")) ||
                    ((string)this.comboBoxTTS.SelectionBoxItem).Equals(
                        _txtManager.GetText("TXT_TTS_SELECT_VOICES_BTN")))))
                {


                    System.Windows.Forms.MessageBox.Show(_txtManager.GetText("TXT_TTS_CHOOSE_VOICE"));
                    return;
                }

                //when Voice is not installed or deactivated
                if (Settings.CurAppSettings.TtsVoiceGlobal.Equals("-1") ||
                    Settings.CurAppSettings.TtsVoiceGlobal.Equals(
                        TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN")))
                {
                    System.Windows.Forms.MessageBox.Show(_txtManager.GetText("TXT_TTS_CHOOSE_VOICE"));
                    return;
                }

                try
                {
                    // The text is read here on the UI thread (the selection if there is one, else
                    // the whole document) and captured by the worker delegate, so the worker
                    // thread never touches rtfEdit.
                    string text = rtfEdit.SelectionLength > 0 ? rtfEdit.SelectedText : rtfEdit.Text;
                    ThreadStart ts = delegate()
                    {


                        VoiceInfo voiceInf = App.TheWindow.GlobalTTSVoice;
                        // The global voice is checked again on the worker, because
                        // SetInstalledTTSVocies may have cleared it in the meantime.
                        if (voiceInf != null)
                        {
                            App.TheWindow.SpeakText(text);
                        }
                    };





                    // Speaking runs on a new thread so the window stays responsive during
                    // playback. Each click starts another thread.
                    Thread t = new Thread(ts);
                    t.Start();


                }
                catch
                {
                }

            });

            this.Dispatcher.BeginInvoke(_delegate, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void btn_tts_stop_click(object sender, RoutedEventArgs e)
        {
            // Stops speaking first and then aborts the engine after a 500 ms pause, which blocks
            // the UI thread for that time.
            SVOXWrapper.Instance().Abort_Speak();
            Thread.Sleep(500);
            SVOXWrapper.Instance().Abort();

        }



        /// <summary>
        /// Maps the slider value to a wave-out level in the range 0 to 65535 and uses it for both
        /// channels. For example, a value of 5 gives 65535 * 5 / 10 = 32767.5, which truncates to
        /// 32767 (0x7FFF). Packed into both 16-bit halves this gives 0x7FFF7FFF. A value of 10
        /// gives 0xFFFF in each half.
        /// </summary>
        private void ChangeMediaVolume(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //set the media player volume
            Double newValue = 65535 * e.NewValue / 10;
            UInt32 NewVolume = (uint)newValue;
            // set NewVolume (range: 0 - 65535) for both stereo channels and return the
            NewVolume = NewVolume & 0x0000ffff;
            UInt32 NewVolumeAllChannels = (NewVolume & 0x0000ffff) | (NewVolume << 16);
           
            int result = WindowsMedia.WaveOutSetVolume(IntPtr.Zero, NewVolumeAllChannels);
            // The return code of the call is only written to the console and is not checked.
            Console.WriteLine(result);
        }
#region Menu Selections Tab Fenster


        /// <summary>
        /// Refreshes the profile list before showing it. It also collapses the translation rows and
        /// hides the editor host and the other two panels, so only the profile panel is visible.
        /// </summary>
        private void ProfileSettings_Click(object sender, RoutedEventArgs e)
        {
           
            profileUserControl.UpdateProfilesGUI();
            this.row2.Height = new GridLength(0, GridUnitType.Pixel);
            this.row3.Height = new GridLength(0, GridUnitType.Pixel);
            rtfHost.Visibility = Visibility.Hidden;
            myQuanoRexUserControl.Visibility = Visibility.Hidden;
            emailUserControl.Visibility = Visibility.Hidden;


            profileUserControl.Visibility = Visibility.Visible;
           
        }

        private void MyQuanoRex_Click(object sender, RoutedEventArgs e)
        {
            
            profileUserControl.UpdateProfilesGUI();
            this.row2.Height = new GridLength(0, GridUnitType.Pixel);
            this.row3.Height = new GridLength(0, GridUnitType.Pixel);
            rtfHost.Visibility = Visibility.Hidden;
            // Fixed size, top-centred placement with a 30-pixel top margin. The Settings tab
            // branch in TabSelectionChange uses the same layout values, so change both together.
            myQuanoRexUserControl.Visibility = Visibility.Visible;
            myQuanoRexUserControl.HorizontalAlignment = HorizontalAlignment.Center;
            myQuanoRexUserControl.VerticalAlignment = VerticalAlignment.Top;
            myQuanoRexUserControl.Margin = new Thickness(0, 30, 0, 0);
            myQuanoRexUserControl.Height = 505;
            myQuanoRexUserControl.Width = 403;
           



            emailUserControl.Visibility = Visibility.Hidden;
            profileUserControl.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Chooses the panel by checking whether the tab item's ToString contains "Home", "Help" or
        /// "Settings", in that order, so a header that contains two of these words goes to the
        /// first match. Each branch collapses the translation rows and shows exactly one of the
        /// editor host or the panels.
        /// </summary>
        private void TabSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.AddedItems)
            {
                if (item.ToString().Contains("Home"))
                {
                    this.row2.Height = new GridLength(0, GridUnitType.Pixel);
                    this.row3.Height = new GridLength(0, GridUnitType.Pixel);

                    rtfHost.Visibility = Visibility.Visible;
                    emailUserControl.Visibility = Visibility.Hidden;
                    profileUserControl.Visibility = Visibility.Hidden;
                    myQuanoRexUserControl.Visibility = Visibility.Hidden;

                }
                else if (item.ToString().Contains("Help"))
                {

                    this.row2.Height = new GridLength(0, GridUnitType.Pixel);
                    this.row3.Height = new GridLength(0, GridUnitType.Pixel);
                    rtfHost.Visibility = Visibility.Hidden;
                    profileUserControl.Visibility = Visibility.Hidden;
                    emailUserControl.Visibility = Visibility.Visible;
                    myQuanoRexUserControl.Visibility = Visibility.Hidden;
                    emailUserControl.HorizontalAlignment = HorizontalAlignment.Center;
                    emailUserControl.VerticalAlignment = VerticalAlignment.Top;
                    emailUserControl.Margin = new Thickness(0, 30, 0, 0);
                    emailUserControl.Height = 600;

                }
                else if (item.ToString().Contains("Settings"))
                {
                    

                    this.row2.Height = new GridLength(0, GridUnitType.Pixel);
                    this.row3.Height = new GridLength(0, GridUnitType.Pixel);
                    rtfHost.Visibility = Visibility.Hidden;
                    profileUserControl.Visibility = Visibility.Hidden;
                    emailUserControl.Visibility = Visibility.Hidden;
                    myQuanoRexUserControl.Visibility = Visibility.Visible;
                    myQuanoRexUserControl.HorizontalAlignment = HorizontalAlignment.Center;
                    myQuanoRexUserControl.VerticalAlignment = VerticalAlignment.Top;
                    myQuanoRexUserControl.Margin = new Thickness(0, 30, 0, 0);
                    myQuanoRexUserControl.Height = 505;
                    myQuanoRexUserControl.Width = 403;
                }
            }
        }
#endregion

        public void ClearRichTextBox()
        {

            // Replaces all content, including formatting, with an empty string.
            rtfEdit.Text = "";

        }

        /// <summary>
        /// Replaces any selection with the text and leaves the caret after it. For example, with
        /// "abcdef" and "cd" selected (start 2, length 2), inserting "XY" first gives "abef", then
        /// "abXYef", with the caret at 4. The edits work on the Text property, so the whole content
        /// is rewritten as plain text.
        /// </summary>
        public void AddTextToTextControl(string text)
        {
            int currentStartIndex = rtfEdit.SelectionStart;


            //check if we have some selected text. If so, remove that text and set the start-index to the removed text
            if (rtfEdit.SelectionLength > 0)
            {
                rtfEdit.Text = rtfEdit.Text.Remove(rtfEdit.SelectionStart, rtfEdit.SelectionLength);
                // Setting Text resets the selection, so the saved start index is restored before
                // the insert.
                rtfEdit.SelectionStart = currentStartIndex;
                rtfEdit.SelectionLength = 0; //clear selection
            }

            //now add the text
            rtfEdit.Text = rtfEdit.Text.Insert(currentStartIndex, text);

 
            //now, increase the current index by the amount of text added 
            rtfEdit.SelectionStart = currentStartIndex + text.Length; 
            rtfEdit.SelectionLength = 0;
        }


        ////////RICHED TEXT BOX STUFF//////////
        private void RichTextBox_SelectionChanged(object sender, EventArgs e)
        {
            richtextbox_selected_text = rtfEdit.SelectedText;
        }

        private void rtfEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
           
        }

        private void rtfEdit_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the right button opens the menu; left and middle clicks keep the normal editor
            // behaviour.
            if (e.Button == MouseButtons.Right)
            {
               
                ShowRightClickMenu(sender, e);
            }
        }

        /// <summary>
        /// Enables all items, sets their localized captions and then disables Cut alone when
        /// nothing is selected. Copy stays enabled because without a selection it copies the whole
        /// text, and Paste checks the clipboard itself. richTextBox stays null if the sender is not
        /// a RichTextBox.
        /// </summary>
        private void ShowRightClickMenu(object sender, System.Windows.Forms.MouseEventArgs e)
        {
           
            System.Windows.Forms.RichTextBox richTextBox = null;

            if (sender is System.Windows.Forms.RichTextBox)
            {
                richTextBox = sender as System.Windows.Forms.RichTextBox; 
            }

            rightClickMenuItem_Copy.Enabled = true;
            rightClickMenuItem_Paste.Enabled = true;
            rightClickMenuItem_Cut.Enabled = true;
            rightClickMenuItem_Translate.Enabled = true;

            TextManager _txtManager = TextManager.GetInstance();
            rightClickMenuItem_Copy.Text = _txtManager.GetText("TXT_RIGHT_CLICK_MENU_COPY");
            rightClickMenuItem_Paste.Text = _txtManager.GetText("TXT_RIGHT_CLICK_MENU_PASTE");
            rightClickMenuItem_Cut.Text = _txtManager.GetText("TXT_RIGHT_CLICK_MENU_CUT");
            rightClickMenuItem_Translate.Text = _txtManager.GetText("TXT_RIGHT_CLICK_MENU_TRANSLATE");

            if (rtfEdit.SelectionLength <= 0)
            {
                rightClickMenuItem_Cut.Enabled = false;
            }

            rightClickMenu.Show(richTextBox, e.Location); 
        }

        /// <summary>
        /// Only opens the translation area; the actual request is sent later from the translate
        /// buttons.
        /// </summary>
        private void rightClickMenuItem_Translate_Click(object sender, EventArgs e)
        {
            handleTranslateClick();

        }

        private void rightClickMenuItem_Paste_Click(object sender, EventArgs e)
        {
            // Only text content is pasted, with formatting dropped. For example, with the caret at
            // 3 and "hi" on the clipboard, the text is inserted at 3 and the caret moves to 5.
            if (System.Windows.Clipboard.ContainsText()) 
            {
            
                string clipboardText = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.Text);
                if (clipboardText != null && clipboardText.Length > 0)
                {

                        
                       

                        //cut/delete the selected text and set the start index of the text cursor to the index where the text was before deleting it
                    int currentStartIndex = rtfEdit.SelectionStart;
                        if (rtfEdit.SelectionLength > 0)
                        {
                            // Removing the selection first makes the insert below start at the
                            // saved index.
                            rtfEdit.SelectedText = "";
                        }

                        rtfEdit.SelectedText = clipboardText; 
                        rtfEdit.SelectionStart = currentStartIndex + clipboardText.Length;
                        rtfEdit.SelectionLength = 0;


                }


            }
        }


        //cut/delete the selected text and set the start index of the text cursor to the index where the text was before deleting it
        private void rightClickMenuItem_Cut_Click(object sender, EventArgs e)
        { 

            // Copies the selected characters to the clipboard and removes them, then collapses the
            // caret to where the selection began. Without a selection nothing is changed apart
            // from clearing the selection length.
            int currentStartIndex = rtfEdit.SelectionStart;
            int currentStartLength = rtfEdit.SelectionLength;

            string clipBoardText = "";
            if (rtfEdit.SelectionLength > 0)
            {
                clipBoardText = rtfEdit.Text.Substring(currentStartIndex, currentStartLength);
	            rtfEdit.SelectedText = "";
                //copy the selected text into the clipboard
                System.Windows.Clipboard.SetText(clipBoardText, System.Windows.TextDataFormat.Text);
            }
            rtfEdit.SelectionStart = currentStartIndex;
            rtfEdit.SelectionLength = 0;

        }

        /// <summary>
        /// With a selection, that text is copied. Without one, the whole document text is copied.
        /// The original selection start and length are restored afterwards, so the user's selection
        /// is kept.
        /// </summary>
        private void rightClickMenuItem_Copy_Click(object sender, EventArgs e) {

            int currentStartIndex = rtfEdit.SelectionStart;
            int currentStartLength = rtfEdit.SelectionLength;
            string clipBoardText = "";



            //no split cause of [cursor]
            if (rtfEdit.SelectionLength > 0)
            {
                clipBoardText = rtfEdit.Text.Substring(currentStartIndex, currentStartLength);
                //copy the selected text into the clipboard
                System.Windows.Clipboard.SetText(clipBoardText, System.Windows.TextDataFormat.Text);
            }
            else
            {
                //copy the whole content if there is no selection
                System.Windows.Clipboard.SetText(rtfEdit.Text, System.Windows.TextDataFormat.Text);
            }

            rtfEdit.SelectionStart = currentStartIndex;
            rtfEdit.SelectionLength = currentStartLength;
        }

        
	    

        private void rtfEdit_TextChanged(object sender, EventArgs e)
        {
            
        }
       


  




    }
}
