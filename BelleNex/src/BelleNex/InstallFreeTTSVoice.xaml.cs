/*
 * Lets the user pick one free text-to-speech voice, download its installer and run it. The
 * constructor fills the combo box from the saved settings value or, failing that, the registry
 * value. It offers the full language list only when neither is set, and labels the install button
 * "Install" or "Repair/Uninstall" depending on whether the shared lingware folder exists. Clicking
 * the button maps the selected name to a lookup key, asks the web service for download details and
 * starts an asynchronous download into the temp folder. When the file completes, the installer
 * runs to its end, the chosen voice is saved to settings and the window closes. The button label
 * doubles as state: with "Repair/Uninstall" the global TTS voice is also switched off before
 * reinstalling.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Net;
using System.Diagnostics;
using System.IO;

using Microsoft.Win32;
using F = System.IO.File;
using System.Runtime.InteropServices;
using BelleNex.GUI_logic;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for InstallFreeTTSVoice.xaml
    /// </summary>
    public partial class InstallFreeTTSVoice : Window
    {
        /// <summary>
        /// One client is reused for every download, and its completion and progress handlers are
        /// wired once in the constructor.
        /// </summary>
        private WebClient wc;
        private byte[] data;
        [DllImport("shell32.dll", EntryPoint = "IsUserAnAdmin")]
        public static extern bool IsUserAnAdmin();
        /// <summary>
        /// Updated by comboBoxTTS_SelectionChanged; while it is empty, btnInstall_Click matches no
        /// voice and starts nothing.
        /// </summary>
        private String selectedVoice = "";
        /// <summary>
        /// GetTempPath ends with a separator, so installer paths are built by plain concatenation,
        /// e.g. temp folder + "Swedish.msi".
        /// </summary>
        private string tempPath = System.IO.Path.GetTempPath();

        List<BelleNex.Util.LanguageTTS> langList = new List<BelleNex.Util.LanguageTTS>();
        public InstallFreeTTSVoice()
        {
            InitializeComponent();
            this.progressBar1.Visibility = System.Windows.Visibility.Hidden;
            comboBoxTTS.Items.Clear();
            // The existence of this folder is taken as the sign that a voice is installed, which
            // chooses between the "Repair/Uninstall" and "Install" labels below.
            String path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\C Technologies\\JalriNix\\lingware\\common";
            
            
            // Branch order matters: the settings value wins over the registry value, and each is
            // tested together with the folder first so that an installed voice gets the repair
            // label.
            if (this.GetFreeTTSSettingsValue() && System.IO.Directory.Exists(path))  //First look into settings, then the registry
            {
                String language = Properties.Settings.Default.freeTTSVoice;
                comboBoxTTS.Items.Add(language);
                comboBoxTTS.SelectedItem = language;
                this.btnInstall.Content = "Repair/Uninstall";
                this.lblMessage.Text = "You have already installed" + "\n" + language + " as your free voice.\n";
            }
            else if (this.GetFreeTTSSettingsValue())
            {
                String language = Properties.Settings.Default.freeTTSVoice;
                comboBoxTTS.Items.Add(language);
                comboBoxTTS.SelectedItem = language;
                this.btnInstall.Content = "Install";
                this.lblMessage.Text = "You have already chosen" + "\n" + language + " as your free voice.\n";
            }
            else if ((this.GetFreeTTSVoiceRegisterValue() != "") && System.IO.Directory.Exists(path))
            {
                    String language = this.GetFreeTTSVoiceRegisterValue();
                    comboBoxTTS.Items.Add(language);
                    comboBoxTTS.SelectedItem = language;
                    this.btnInstall.Content = "Repair/Uninstall";
                    this.lblMessage.Text = "You have already installed" + "\n" + language + " as your free voice.\n";
            }

            else if (this.GetFreeTTSVoiceRegisterValue() != "")
            {
                
                    String language = this.GetFreeTTSVoiceRegisterValue();
                    comboBoxTTS.Items.Add(language);
                    comboBoxTTS.SelectedItem = language;
                    this.btnInstall.Content = "Install";
                    this.lblMessage.Text = "You have already chosen" + "\n" + language + " as your free voice.\n";
                
            }

            else
            {
                // No earlier choice was found anywhere, so every supported voice is offered; these
                // display names must match the cases in btnInstall_Click.
                comboBoxTTS.Items.Add("English_US");
                comboBoxTTS.Items.Add("English_GB");
                comboBoxTTS.Items.Add("Swedish");
                comboBoxTTS.Items.Add("Norwegian");
                comboBoxTTS.Items.Add("Danish");
                comboBoxTTS.Items.Add("German");
                comboBoxTTS.Items.Add("Spanish");
                comboBoxTTS.Items.Add("Italian");
                comboBoxTTS.Items.Add("French");
                comboBoxTTS.Items.Add("Russian");
                this.btnInstall.Content = "Install";
                this.lblMessage.Text = "Choose one Text-To-Speech voice to install!";
            }
            

            wc = new WebClient();
            wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler(wc_DownloadDataCompleted);
            wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
            // DownloadFileCompleted is the event raised for DownloadFileAsync, and its handler
            // drives the installation.
            wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);
        }

        void comboBoxTTS_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Stores the display name, e.g. "English_GB", which btnInstall_Click later maps to a
            // service key.
            selectedVoice = comboBoxTTS.SelectedItem.ToString();
        }

        private void PopulateLanguageList()
        {

            langList.Add(new BelleNex.Util.LanguageTTS { 
                lang = "FreeVoiceEnglish",
                langCode = "English_US" });
        }

        internal List<BelleNex.Util.LanguageTTS> LanguageList
        {
            get
            {
                // Returns a new sorted list on each call, ordered by lang, so callers never
                // reorder the field itself.
                return langList.OrderBy(l => l.lang).ToList();
            }
        }


     // start download of chosen FreeTTS voice from web
     private void btnInstall_Click(object sender, RoutedEventArgs e)
     {
         BelleNex.TX_Text_Control.QuanoRex_Util.TextToSpeach tts = new BelleNex.TX_Text_Control.QuanoRex_Util.TextToSpeach();
         // The speech engine is uninitialised when the selected voice is the active one, before
         // any installer is started.
         if(tts.GetActiveTTSVoice().Equals(this.selectedVoice))
             SVOX.SVOXWrapper.Instance().Uninit();

         // The button label is the only record of whether a voice was found installed; in that
         // case global TTS is switched off and the global voice cleared before reinstalling.
         if (this.btnInstall.Content.Equals("Repair/Uninstall"))
         {
            
            GUI_logic.Settings.CurAppSettings.TtsEnabledGlobal = false;
            GUI_logic.Settings.CurAppSettings.TtsVoiceGlobal = "-1";
            App.TheWindow.GlobalTTSVoice = null;
            SVOX.SVOXWrapper.Instance().Uninit();
         }
         // Maps display names to service lookup keys, where only English_US ("English") and
         // English_GB ("EnglishGB") differ; unknown or empty selections start nothing.
         switch (selectedVoice)
         {
             case "English_US":
                 StartInstallFreeTTSVoice("English");
                 break;
             case "English_GB":
                 StartInstallFreeTTSVoice("EnglishGB");
                 break;
             case "Swedish":
                 StartInstallFreeTTSVoice("Swedish");
                 break;
             case "Norwegian":
                 StartInstallFreeTTSVoice("Norwegian");
                 break;
             case "Danish":
                 StartInstallFreeTTSVoice("Danish");
                 break;
             case "German":
                 StartInstallFreeTTSVoice("German");
                 break;
             case "Spanish":
                 StartInstallFreeTTSVoice("Spanish");
                 break;
             case "Italian":
                 StartInstallFreeTTSVoice("Italian");
                 break;
             case "French":
                 StartInstallFreeTTSVoice("French");
                 break;
             case "Russian":
                 StartInstallFreeTTSVoice("Russian");
                 break;
             default:
                 break;
         }

     }



     //Registry value for FreeTTSVoice
     public String GetFreeTTSVoiceRegisterValue()
     {
         // This key only proves that language values exist; the value is read through a second
         // path, and because registry key names ignore case both paths can name the same key.
         using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\C Technologies\\language"))
         {
             if (key != null)
             {
                 if (key.ValueCount > 0)
                 {
                     Microsoft.Win32.RegistryKey subKey;
                     subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\C Technologies");
                     subKey = subKey.OpenSubKey("Language");
                     return (String)subKey.GetValue("language");
                 }
                 else
                 {
                     // An empty string means "no voice chosen" to the constructor, both when the
                     // key has no values and when it is absent.
                     return "";
                 }

             }
             else
             {
                 return "";
             }
         }
     }
     private bool GetFreeTTSSettingsValue()
     {
         // True when any voice name has been saved; the empty string stands for none.
         if (BelleNex.Properties.Settings.Default.freeTTSVoice != "")
         {
             return true;
         }
         else
             return false;
     }

     public void StartInstallFreeTTSVoice(String selected_language)
     {
         Cursor cOld = this.Cursor;
         try
         {
             // The wait cursor covers the synchronous web-service lookup that follows.
             this.Cursor = Cursors.Wait;

             var webComm = new QuanoRex.Util.QuanoRexWebComm(null);

             // Looks up download details by the key chosen in btnInstall_Click; a null result
             // means no installer is known and is reported as a download failure.
             QuanoRex.Util.ApplicationInfoObject appInfo = webComm.GetTalteNixApplicationInfoById(selected_language);

             if (appInfo != null)
             {
                 //Download installer
                 wc.DownloadFileAsync(new Uri(appInfo.DownloadURL), tempPath + comboBoxTTS.SelectedItem.ToString() + ".msi");
                 // The download call returns at once and writes to temp folder + display name +
                 // ".msi", the same path wc_DownloadFileCompleted rebuilds from the current
                 // selection.
                 progressBar1.Visibility = System.Windows.Visibility.Visible;

             }
             else
             {

                 MessageBox.Show(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", MessageBoxButton.OK);
             }
         }
         catch (Exception excp)
         {
             // Any exception during the lookup or while starting the download is traced and then
             // shown with the same message as a missing installer.
             QuanoRex.Util.dbg_msg.traceException(excp);

             MessageBox.Show(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", MessageBoxButton.OK);
         }
     }

     //Event when download has changed, do some progress here if needed
     public void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) 
     {
         // Shows the percentage WebClient reports, from 0 to 100.
         progressBar1.Value = e.ProgressPercentage;
     }
//Shouldn't be any reason for this to appear
     public void wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
     {
         MessageBox.Show("complte");
     }

     public void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
     {
         // A failed or cancelled download shows the failure message and leaves the settings
         // untouched.
         if (e.Error != null || e.Cancelled)
         {
             MessageBox.Show(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", MessageBoxButton.OK);
             return;
         }

         // Rebuilt from the temp folder and current display name, e.g. temp folder + "German.msi",
         // matching the target given to DownloadFileAsync.
         string installerPath = tempPath + comboBoxTTS.SelectedItem.ToString() + ".msi";
         Process p = new Process();

         // Only the file name is set, so the .msi is opened through its shell file association.
         p.StartInfo = new ProcessStartInfo()
         {
             FileName = installerPath
         };
         p.Start();          
         // Blocks until the installer exits, and the settings below are written only after that.
         p.WaitForExit();

         // Voice was installed -> update settings
         Properties.Settings.Default.freeTTSVoice = selectedVoice;
         // Persisting the name lets the constructor find the voice through settings the next time
         // this window opens.
         Properties.Settings.Default.Save();
         // Applies the main window's global voice to the engine again after installation.
         SVOX.SVOXWrapper.Instance().SetLanguage(BelleNex.App.TheWindow.GlobalTTSVoice);
         this.Close();
     }



     private void Window_Closing(object sender, CancelEventArgs e)
     {
     }

     public bool IsUserAdmin()
     {
         // Thin wrapper over the imported shell32 function.
         return IsUserAnAdmin();
      }


    }
}
