/*
 * Represents one installable add-on identified by an id string. The constructor first checks for a
 * stored profile with that name through the profile manager singleton, then fills a fixed
 * catalogue entry for the id. CheckProfile counts the add-on as installed only when that profile's
 * assembly file exists on disk, and drops the profile from the list when the file is gone.
 * DownloadAndInstall asks the user, bumps a web counter on a background thread and launches an
 * external starter process with download arguments built from the catalogue entry. Start hands the
 * id to the main window to activate.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using System.IO;


namespace QuanoRex.Util
{
    public class AddOn
    {
        /// <summary>
        /// Catalogue entry built in the constructor; only Id is set for ids that match no case in
        /// FillAppInfo, and every other field stays at its default.
        /// </summary>
        private ApplicationInfoObject appInfo;
        /// <summary>
        /// Computed once at construction; an install or profile deletion afterwards is not
        /// reflected until a new AddOn is created.
        /// </summary>
        private bool isInstalled;

        public AddOn(string id)
        {
            // Id must be assigned before CheckProfile runs, because the profile lookup uses
            // appInfo.Id.
            appInfo = new ApplicationInfoObject();
            appInfo.Id = id;
            isInstalled = CheckProfile();
            // Runs after the installed check, so CheckProfile depends on nothing but Id.
            FillAppInfo();
        }

        public bool IsInstalled()
        {
            return isInstalled;
        }

        /// <summary>
        /// The lookup ignores case because LoadProfile lowers both names, so an id "tts" finds a
        /// profile named "TTS".
        /// </summary>
        private bool CheckProfile()
        {
            QuanoRexProfileSettings prof = ProfileManager.Instance().LoadProfile(appInfo.Id);
            if (prof != null)
            {
                if (File.Exists(prof.AddonAssemblyPath))
                {
                   return true;
                }
                else
                {
                    // This removes the stale profile from the in-memory list only; nothing here
                    // calls SaveProfiles, so the profile file on disk keeps it until the list is
                    // saved again.
                    ProfileManager.Instance().DeleteProfile(appInfo.Id);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true on every path, including a No answer and a caught exception, so the result
        /// does not tell the caller whether anything was installed.
        /// </summary>
        public bool DownloadAndInstall()
        {
            string messageBoxMessage = TextManager.GetInstance().GetText("ADDONS_INSTALL_QUESTION");
            // Modal question that blocks the calling thread; any answer other than Yes skips the
            // whole download block.
            MessageBoxResult res = MessageBox.Show(messageBoxMessage , "C-Pen Core", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                try
                {
                    Thread t;
                    Process process;
                    QuanoRexWebComm commObj = new QuanoRexWebComm(null);
                    if (appInfo != null)
                    {
                        // The counter request runs on its own thread so building the process
                        // arguments below overlaps with the web call.
                        t = new Thread(() => commObj.IncreaseAddonWebCounter(appInfo.Id));
                        t.Start();
                        string version = appInfo.Version;
                        TextManager textMng = TextManager.GetInstance();

                        process = new Process();
                        // The starter executable is expected in the running application's folder,
                        // joined with a backslash.
                        process.StartInfo.FileName = BelleNex.MainWindow.GetExecutingApplicationFolder() + "\\JalriNixStarter.exe";
                        // A non-empty Extra1 replaces the default switches entirely; every
                        // catalogue case sets Extra1 to null, so those ids all take the else
                        // branch.
                        if (appInfo.Extra1 != null && appInfo.Extra1.Length > 0)
                        {
                            process.StartInfo.Arguments = "/di:" + appInfo.DownloadURL + " " + appInfo.Extra1;
                        }
                        else
                        {
                            // Example for "TTS": the arguments become /di:<DownloadURL>
                            // /a:/norestart "/n:Text to Speech", with the name quoted because it
                            // contains spaces. A null DownloadURL or ApplicationName concatenates
                            // as empty text.
                            process.StartInfo.Arguments = "/di:" + appInfo.DownloadURL + " /a:/norestart \"/n:" + appInfo.ApplicationName + "\"";
                        }

                        // Waits up to 3000 ms for the counter call; if it is still running, the
                        // thread is aborted so the installer starts no later than about three
                        // seconds after the question was answered.
                        t.Join(3000);
                        if (t.IsAlive)
                        {
                            t.Abort();
                        }

                        // Starts the installer without waiting for it to exit, so isInstalled is
                        // not updated here.
                        process.Start();
                    }
                    else
                    {
                        messageBoxMessage = TextManager.GetInstance().GetText("APP_VERSION_CHECK_FAIL");
                        MessageBox.Show(messageBoxMessage, "", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from the web object, the thread or Process.Start lands here,
                    // for example a missing starter file, and its message is appended after a
                    // newline.
                    messageBoxMessage = TextManager.GetInstance().GetText("ADDONS_FAILED_TO_DOWNLOAD");
                    messageBoxMessage = messageBoxMessage + "\n" + ex.Message;
                    MessageBox.Show(messageBoxMessage, "", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the main window reports that the add-on started. On failure it
        /// switches the main window back to the default profile and returns false.
        /// </summary>
        public bool Start()
        {
            if (appInfo != null)
            {
                if (!BelleNex.App.TheWindow.TryStartAddOn(appInfo.Id, true))
                {
                    BelleNex.App.TheWindow.SetDefaultAsActiveProfile();
                }
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fills display names, download source and plugin file name for four known ids. The switch
        /// matches case-sensitively, so "tts" falls to default and leaves every field except Id
        /// null.
        /// </summary>
        private void FillAppInfo()
        {
            switch (appInfo.Id)
            {
                case "C Dictionary":
                    {
                        appInfo.Type = null;
                        appInfo.ApplicationName = "Dictionary";
                        appInfo.Name_en = "Dictionary";
                        appInfo.Name_es = "Dictionary";
                        appInfo.Name_fr = "Dictionary";
                        appInfo.Name_it = "Dictionary";
                        appInfo.Name_sv = "Ordbok";
                        appInfo.Name_de = "Dictionary";
                        appInfo.Provider = null;
                        appInfo.Version = null;
                        // Unlike the other cases, the dictionary installer location comes from the
                        // text resources under a key rather than being written inline.
                        appInfo.DownloadURL = TextManager.GetInstance().GetText("URL_DICTIONARY_INSTALLER");
                        appInfo.Filename = "QuanoRexDictionaryPlugin.exe";
                        appInfo.InfoURL = null;
                        appInfo.Extra1 = null;
                        appInfo.Extra2 = null;
                        appInfo.Extra3 = null;
                        break;
                    }
                case "TRANSLATE":
                    {
                        appInfo.Type = null;
                        appInfo.ApplicationName = "Translation";
                        appInfo.Name_en = "Translation";
                        appInfo.Name_es = "Translation";
                        appInfo.Name_fr = "Translation";
                        appInfo.Name_it = "Translation";
                        appInfo.Name_sv = "Översättning";
                        appInfo.Name_de = "Translation";
                        appInfo.Provider = null;
                        appInfo.Version = null;
                        appInfo.DownloadURL = "http://downloads.example/latest/TranslatePluginInstall.exe";
                        appInfo.Filename = "QuanoRexTranslatePlugin.exe";
                        appInfo.InfoURL = null;
                        appInfo.Extra1 = null;
                        appInfo.Extra2 = null;
                        appInfo.Extra3 = null;
                        break;
                    }
                case "TTS":
                    {
                        appInfo.Type = null;
                        appInfo.ApplicationName = "Text to Speech";
                        appInfo.Name_en = "Text to Speech";
                        appInfo.Name_es = "Text to Speech";
                        appInfo.Name_fr = "Text to Speech";
                        appInfo.Name_it = "Text to Speech";
                        appInfo.Name_sv = "Talsyntes";
                        appInfo.Name_de = "Text to Speech";
                        appInfo.Provider = null;
                        appInfo.Version = null;
                        appInfo.DownloadURL = "http://downloads.example/latest/TTSPluginInstall.exe";
                        appInfo.Filename = "QuanoRexTTSPlugin.exe";
                        appInfo.InfoURL = null;
                        appInfo.Extra1 = null;
                        appInfo.Extra2 = null;
                        appInfo.Extra3 = null;
                        break;
                    }
                case "MAGNIFIER":
                    {
                        appInfo.Type = null;
                        appInfo.ApplicationName = "Magnifier";
                        appInfo.Name_en = "Magnifier";
                        appInfo.Name_es = "Magnifier";
                        appInfo.Name_fr = "Magnifier";
                        appInfo.Name_it = "Magnifier";
                        appInfo.Name_sv = "Förstoringsglas";
                        appInfo.Name_de = "Magnifier";
                        appInfo.Provider = null;
                        appInfo.Version = null;
                        appInfo.DownloadURL = "http://downloads.example/latest/MagnifierPluginInstall.exe";
                        appInfo.Filename = "QuanoRexMagnifierPlugin.exe";
                        appInfo.InfoURL = null;
                        appInfo.Extra1 = null;
                        appInfo.Extra2 = null;
                        appInfo.Extra3 = null;
                        break;
                    }
                // For an unknown id, DownloadURL and ApplicationName stay null, and
                // DownloadAndInstall would pass "/di:" with nothing after it.
                default:
                    break;
            }
        }
    }
}
