/*
 * Runs a starter window that either launches JalriNix.exe directly or first downloads and runs an
 * installer. The constructor picks the UI language, sets the texts, wires the download and install
 * events, hides the window, and calls StartupCheck. If a /di: URL is on the command line, the
 * download starts at once. Otherwise, when version checking is on, the fetched latest version is
 * compared with the version of JalriNix.exe, and the window is shown only if the remote one is
 * newer. A finished download leads to the Installer. A finished install leads back to
 * StartJalriNix, which saves the checkbox, launches the app and shuts the starter down.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.ComponentModel;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Globalization;

using QuanoRex;
using QuanoRex.Util;
using JalriNixStarter.Util;
using Microsoft.Win32;
using System.Windows.Threading;

namespace JalriNixStarter
{
    /// <summary>
    /// Parameterless delegate type used to wrap the anonymous methods passed to the window's
    /// Dispatcher.
    /// </summary>
    delegate void GenDelegate();

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Declarations
        /// <summary>
        /// Static cancel flag, reset by DoDownloadAndInstall and set by button_Cancel_Click;
        /// checked when the download completes so a cancel click still ends in the cancelled
        /// branch.
        /// </summary>
        private static bool isCancelled = false;

        /// <summary>
        /// Built with a null argument; StartupCheck may replace its BaseWebPage from settings
        /// before any request is made.
        /// </summary>
        private QuanoRexWebComm commObj = new QuanoRexWebComm(null);
        /// <summary>
        /// Local path returned by StartDownloadFile; a null or one-character value makes the
        /// completion handler treat the download as failed.
        /// </summary>
        private string tempInstallationFile = null;

        private Installer installer = new Installer();
        /// <summary>
        /// Filled only by the version check in StartupCheck; it stays null in the /di: command-line
        /// mode, which keeps the Install and Info buttons without effect.
        /// </summary>
        private ApplicationInfoObject appInfoObj = null;

        /// <summary>
        /// Null means no /a: or /noargs argument was given; Installer then uses its own default
        /// arguments in background mode.
        /// </summary>
        private IList<String> installerArgList = null;
        private String appName = null;
        /// <summary>
        /// When true, the installer is launched without waiting and the starter exits; set by /siaq
        /// or by an Extra2 value of "siaq".
        /// </summary>
        private bool siaq = false;

        //
        // Wait for process - use case waitpd quanoRex Installer
        //
        private bool wpWaitForProcess = false;
        /// <summary>
        /// Process id taken from /wp:; -1 together with wpWaitForProcess false means there is
        /// nothing to wait for.
        /// </summary>
        private int wpProcId = -1;
        #endregion

        #region Constructor
        public MainWindow()
        {
            // Controls must exist before SetTexts and the rest of the constructor touch them.
            InitializeComponent();

            // Language must be resolved before SetTexts picks the localized strings.
            ReadAppSettings();
            SetTexts();

            commObj.DownloadFileCompletedHandler += new AsyncCompletedEventHandler(commObj_DownloadFileCompleted);
            commObj.DownloadProgressChangedHandler += new System.Net.DownloadProgressChangedEventHandler(commObj_DownloadProgressChanged);
            commObj.DownloadTimeoutHandler += new System.Timers.ElapsedEventHandler(commObj_DownloadTimeout);
            
            installer.InstallCompletedHandler += new AsyncCompletedEventHandler(installer_InstallCompleted);
            installer.InstallTimeoutHandler += new System.Timers.ElapsedEventHandler(installer_InstallTimeout);

            // The window stays hidden unless a later step needs the user, so a plain start of the
            // app never flashes the dialog.
            this.Visibility = System.Windows.Visibility.Hidden;
            StartupCheck();
        }
        #endregion


        /// <summary>
        /// Handle background click and move window around (drag'n'drop)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Settings of the BelleNex assembly, which hold the UI language; the version-check flag
        /// and base URL come from this project's own Properties.Settings instead.
        /// </summary>
        internal static BelleNex.Properties.Settings CurAppSettings
        {
            get { return BelleNex.Properties.Settings.Default; }
        }

        /// <summary>
        /// Read relevant app settings
        /// </summary>
        private void ReadAppSettings()
        {
            if (CurAppSettings != null)
            {
                // When the stored language is 1, the keyboard input language picks one of the
                // supported languages. For example, a German input language gives TextLanguage.de.
                // The choice is written into the settings and persisted by the Save call in
                // SetTexts.
                if (CurAppSettings.ApplicationLanguage == 1)//Default
                {
                    System.Globalization.CultureInfo inputLanguage = System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage;
                    switch (inputLanguage.TwoLetterISOLanguageName)
                    {
                        case "sv":
                            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.sv;
                            break;
                        case "de":
                            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.de;
                            break;
                        case "es":
                            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.es;
                            break;
                        case "fr":
                            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.fr;
                            break;
                        case "it":
                            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.it;
                            break;
                        default:
                            // default to English
                            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.en;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Set the localized texts of the window
        /// </summary>
        private void SetTexts()
        {
            TextManager textMgr = TextManager.GetInstance();
            // The stored integer is cast straight to TextLanguage, so it must hold a valid enum
            // value by this point.
            textMgr.SetLanguage((Constants.TextLanguage)CurAppSettings.ApplicationLanguage);

            this.button_Cancel.Content = textMgr.GetText("TXT_BUTTON_CANCEL");

            this.label_Info.Content = textMgr.GetText("TXT_STARTER_CHECKING");
            this.label_CurrentVer.Content = textMgr.GetText("TXT_STARTER_CURRENT_VERSION");
            this.label_LatestVer.Content = textMgr.GetText("TXT_STARTER_LATEST_VERSION");

            this.button_Start.Content = textMgr.GetText("TXT_STARTER_START_PRISAREX");
            this.button_Install.Content = textMgr.GetText("TXT_STARTER_INSTALL_LATEST");
            this.checkVer.Content = textMgr.GetText("TXT_STARTER_SKIP_V_CONTROL");

            // Persists any language that ReadAppSettings just resolved.
            CurAppSettings.Save();
        }

        /// <summary>
        /// Do a startup/init check of parameters and check if we should/can
        /// start the application directly or show StarterApp dialog
        /// </summary>
        private void StartupCheck()
        {
            // An empty setting leaves commObj with its own base page.
            if (Properties.Settings.Default.QuanoRexBaseUrl != "")
            {
                commObj.BaseWebPage = Properties.Settings.Default.QuanoRexBaseUrl;
            }

            checkVer.IsChecked = Properties.Settings.Default.checkVer;
            // Command-line handling runs first; when it has started a download, the version check
            // and the direct launch below are skipped.
            bool didApply = this.CheckAndHandleCommandLineArgs(); // If true => download&install
            if (!didApply)
            {
                // Check if PrisaRex version is in sync with latest published, else show the starter dialog
                if (Properties.Settings.Default.checkVer == true)
                {
                    label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_FETCHING_VER_INFO");
                    // A null result or a null Version is treated as a failed lookup, and the app
                    // is launched without asking the user.
                    appInfoObj = commObj.GetTalteNixApplicationInfoById("PrisaRexMSI");
                    if (appInfoObj == null || appInfoObj.Version == null)
                    {
                        // Error fetching download info, Start application normally
                        StartJalriNix();
                    }
                    else
                    {
                        label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_VER_INFO");
                        // JalriNix.exe is expected in the same folder as the starter; its assembly
                        // version serves as the installed version.
                        String appPath = String.Format("{0}\\{1}", this.GetExecutingApplicationFolder(), "JalriNix.exe");
                        AssemblyName curAssemb = File.Exists(appPath) ? AssemblyName.GetAssemblyName(appPath) : null;
                        if (curAssemb != null)
                        {
                            this.Visibility = System.Windows.Visibility.Visible;
                            System.Version verFromCurAsm = curAssemb.Version;
                            String curAppVer = verFromCurAsm.ToString();
                            String latestAppVer = appInfoObj.Version;

                            // Enable buttons
                            button_Info.IsEnabled = true;
                            // Nothing is downloading yet, so Cancel stays disabled until
                            // DoDownloadAndInstall enables it.
                            button_Cancel.IsEnabled = false;

                            // Show versions
                            this.label_CurrentVer.Visibility = System.Windows.Visibility.Visible;
                            this.label_LatestVer.Visibility = System.Windows.Visibility.Visible;
                            this.textBox_CurrentVer.Visibility = System.Windows.Visibility.Visible;
                            this.textBox_LatestVer.Visibility = System.Windows.Visibility.Visible;
                            this.textBox_CurrentVer.Text = curAppVer;
                            this.textBox_LatestVer.Text = latestAppVer;
                            if (latestAppVer != null)
                            {
                                System.Version latestVer = new System.Version(latestAppVer);
                                if (latestVer > verFromCurAsm)
                                {
                                    this.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    this.StartJalriNix();
                                }
                            }
                            else
                            {
                                this.StartJalriNix();
                            }
                        }
                        else
                        {
                            // Without JalriNix.exe there is nothing to start or compare, so the
                            // user is told and the starter exits.
                            System.Windows.MessageBox.Show("Could not start C-Pen Core, Could not find JalriNix.exe - Reinstall application", "JalriNixStarter", MessageBoxButton.OK, MessageBoxImage.Error);
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                }
                else
                {
                    // Start program
                    StartJalriNix();
                }
            }

        }

        private void button_Start_Click(object sender, RoutedEventArgs e)
        {
            this.StartJalriNix();
        }

        /// <summary>
        /// Download timeout
        /// </summary>
        private void commObj_DownloadTimeout(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Hides the progress bar and tells the user; other controls keep their current state.
            this.progressBar_download.Value = 0;
            this.progressBar_download.Visibility = System.Windows.Visibility.Hidden;
            System.Windows.MessageBox.Show("Download timeout");
        }

        /// <summary>
        /// Download progress
        /// </summary>
        private void commObj_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.progressBar_download.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Download completed
        /// Start installation
        /// </summary>
        private void commObj_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The body runs through the window's Dispatcher because it reads and changes controls.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new GenDelegate(delegate()
                {
                    // Installation starts only when the user did not cancel and the download was
                    // neither cancelled nor failed; any other outcome goes to the else branch at
                    // the end.
                    if (isCancelled == false && e.Cancelled == false && e.Error == null)
                    {
                        this.button_Cancel.IsEnabled = false;
                        this.progressBar_download.Value = 100;

                    System.Diagnostics.Process process1 = new System.Diagnostics.Process();
                    process1.EnableRaisingEvents = true;

                        if (tempInstallationFile != null && tempInstallationFile.Length > 1)
                        {
                            label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_INSTALLING") + " " + this.appName;
                            this.progressBar_download.Value = 0;
                            this.progressBar_download.IsIndeterminate = true;
                            // Try Wait for otherProcId
                            try
                            {
                                // If a /wp: process id was given, waits for that process to end,
                                // but never longer than 30 seconds. Errors are swallowed, for
                                // example when no process with that id is running, so the install
                                // still proceeds.
                                if (wpWaitForProcess == true)
                                {
                                    Process procIdWaitFor = System.Diagnostics.Process.GetProcessById(wpProcId);
                                    // Wait a maximum of 30sec
                                    procIdWaitFor.WaitForExit(30 * 1000);
                                }
                            }
                            catch (Exception ex)
                            {
                            }

                            try
                            {
                                // Cancel is re-enabled for the install phase, and Install and
                                // Start are blocked until DoAfterDownloadInstall restores them.
                                this.button_Cancel.IsEnabled = true;
                                this.button_Install.IsEnabled = false;
                                this.button_Start.IsEnabled = false;

                                // In siaq mode the installer is started and the starter shuts down
                                // right away, so no completion or timeout event is handled.
                                // Otherwise StartInstall runs it in the background and reports
                                // through installer_InstallCompleted.
                                if (siaq == true)
                                {
                                    installer.StartInstallProcessAndReturn();
                                    Trace.WriteLine("Shutdown()");
                                    System.Windows.Application.Current.Shutdown();
                                }
                                else
                                {
                                    installer.StartInstall();
                                }
                            }
                            catch (Exception ex)
                            {
                                // If the installer cannot be started, including the "Already
                                // installing" exception, the controls are restored and a failure
                                // text is shown.
                                this.DoAfterDownloadInstall();
                                label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_INSTALL_FAILED");
                            }
                        }
                        else
                        {
                            this.label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_DOWNLOAD_FAILED");
                            throw new QuanoRexException("Error downloading install file (no temp file)");
                        }
                    }
                    else // either error, cancel or timeout
                    {
                        DoAfterDownloadInstall();
                        label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_DOWNLOAD_INSTALL_CANCELLED");
                    }
                }));
        }



        /// <summary>
        /// Installer timeout
        /// </summary>
        private void installer_InstallTimeout(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Restores the controls at once. The cancelled worker still raises InstallCompleted
            // later, which then shows the cancelled text.
            DoAfterDownloadInstall();

            TextManager txtMgr = TextManager.GetInstance();
            String message = txtMgr.GetText("TXT_STARTER_INSTALL_TIMEOUT_MESSAGE");
            String caption = txtMgr.GetText("TXT_STARTER_INSTALL_TIMEOUT_CAPTION");
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Instalation completed
        /// Start application
        /// </summary>
        private void installer_InstallCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Marshals to the window's Dispatcher because the body updates controls and may shut
            // down the application.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new GenDelegate(delegate()
            {
                DoAfterDownloadInstall();

                if (e.Cancelled == false && e.Error == null)
                {
                    // If other JalriNixStarter instance start a new Core App instance, otherwise shutdown
                    System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                    if ((procs != null) && (procs.Length > 1))
                    {
                        Trace.WriteLine("Shutdown()");
                        System.Windows.Application.Current.Shutdown();
                    }
                    else
                    {
                        StartJalriNix();
                    }
                }
                else
                {
                    if (e.Cancelled == true)
                    {
                        label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_DOWNLOAD_INSTALL_CANCELLED");
                    }
                    else
                    {
                        label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_INSTALL_FAILED");
                    }
                }
            }));
        }

        /// <summary>
        /// Do something after installation
        /// </summary>
        private void DoAfterDownloadInstall()
        {
            this.button_Cancel.IsEnabled = false;
            this.button_Cancel.Visibility = System.Windows.Visibility.Collapsed;
            this.button_Install.IsEnabled = (appInfoObj != null);
            this.button_Start.IsEnabled = true;
            this.progressBar_download.IsIndeterminate = false;
            this.progressBar_download.Value = 100;
            this.progressBar_download.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Installer process exited
        /// </summary>
        private void process1_Exited(object sender, EventArgs e)
        {
            label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_INSTALL_DONE");
        }


        /// <summary>
        /// Find path of running application
        /// </summary>
        /// <returns>File path or empty string</returns>
        private String GetExecutingApplicationFolder()
        {
            string localFilePath = "";

            localFilePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            localFilePath = localFilePath.Replace("file:\\", "");

            return localFilePath;
        }

        /// <summary>
        /// Handle Install/Download button click
        /// </summary>
        private void button_Download_Click(object sender, RoutedEventArgs e)
        {
            TextManager textMgr = TextManager.GetInstance();
            String message = textMgr.GetText("TXT_STARTER_ASKIFDOWNLOAD");
            String caption = textMgr.GetText("TXT_STARTER_ASKIFDOWNLOAD_CAPTION");

            MessageBoxResult result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            if (MessageBoxResult.Yes == result)
            {
                // An Extra2 value of "siaq" switches the install to launch-and-exit mode; a
                // different value leaves siaq as the command line set it.
                if (appInfoObj.Extra2 == "siaq")
                {
                    siaq = true;
                }
                // Uses any installer arguments parsed from the command line, so a null list lets
                // Installer apply its defaults.
                this.DoDownloadAndInstall(appInfoObj, installerArgList);
            }
        }

        /// <summary>
        /// Download and install
        /// </summary>
        /// <param name="downloadDataObj">Application information object</param>
        /// <param name="installerArgs">List with strings; installer commandline arguments</param>
        private void DoDownloadAndInstall(ApplicationInfoObject downloadDataObj, IList<String> installerArgs)
        {
            if (downloadDataObj != null)
            {
                // Flag used to track cancel...
                isCancelled = false;

                // If no file name then extract download filename from URL
                String localFileName = "setup.exe";
                try
                {
                    if (downloadDataObj.Filename != null && downloadDataObj.Filename.Length > 0)
                    {
                        localFileName = downloadDataObj.Filename;
                    }
                    else
                    {
                        int urlIdx = downloadDataObj.DownloadURL.LastIndexOf('/');
                        localFileName = downloadDataObj.DownloadURL.Substring(urlIdx + 1);
                    }
                }
                catch
                {
                    localFileName = "setup.exe";
                }

                this.button_Cancel.IsEnabled = true;
                this.button_Install.IsEnabled = false;
                this.button_Start.IsEnabled = false;
                this.label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_DOWNLOADING") + " " + this.appName;

                // The download runs asynchronously; commObj_DownloadFileCompleted later decides
                // whether to install, so the installer is only configured here, not started.
                tempInstallationFile = commObj.StartDownloadFile(downloadDataObj.DownloadURL, localFileName);

                installer.InstallerFileName = tempInstallationFile;
                installer.InstallerArguments = installerArgs;

                progressBar_download.Visibility = System.Windows.Visibility.Visible;
                button_Cancel.Visibility = System.Windows.Visibility.Visible;
                progressBar_download.Value = 0;
            }

        }

        /// <summary>
        /// Save settings, start the core application and shut down this starter
        /// </summary>
        private void StartJalriNix()
        {
            Trace.WriteLine("StartJalriNix()");
            // BeginInvoke queues the work on the Dispatcher instead of running it now, so when
            // this is called from the constructor the launch and the Shutdown happen after
            // construction has finished.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new GenDelegate(delegate()
            {
                try
                {
                    // The checkbox state is saved on every launch, so unchecking it turns off the
                    // version check on later starts.
                    Properties.Settings.Default.checkVer = this.checkVer.IsChecked.Value;
                    JalriNixStarter.Properties.Settings.Default.Save();

                    Process proc = new Process();
                    proc.StartInfo.FileName = String.Format("{0}\\{1}", this.GetExecutingApplicationFolder(), "JalriNix.exe");
                    proc.StartInfo.UseShellExecute = true;
                    // Passes this starter's process id and process name to JalriNix.exe as
                    // /startpid= and /startprocname= arguments.
                    proc.StartInfo.Arguments = "/startpid=" + Process.GetCurrentProcess().Id + 
                                               " /startprocname=" + Process.GetCurrentProcess().ProcessName;

                    proc.Start();

                }
                catch (Exception ex)
                {
                    // Ignore; just shutdown...
                }

                // The starter shuts down whether or not the launch succeeded.
                Trace.WriteLine("Shutdown()");
                System.Windows.Application.Current.Shutdown();
            }));
        }

        /// <summary>
        /// Info button click handler
        /// Start default browser with the correct URL
        /// </summary>
        private void button_Info_Click(object sender, RoutedEventArgs e)
        {
            // InfoURL exists only after a successful version check; in the other modes the click
            // does nothing.
            if (appInfoObj != null)
            {
                Process infoWin = new Process();
                infoWin.StartInfo.FileName = appInfoObj.InfoURL;
                infoWin.Start();
            }
        }

        /// <summary>
        /// Exit button click handler
        /// </summary>
        private void button_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new GenDelegate(delegate()
            {
                System.Windows.Application.Current.Shutdown();
            }));
         }

        /// <summary>
        /// Check and Handle the start arguments for dowload and install of regular PrisaRex setup
        /// </summary>
        /// <returns>true if programmatic install</returns>
        private bool CheckAndHandleCommandLineArgs()
        {
            bool handledArgs = false;

            ApplicationInfoObject downloadInfo = new ApplicationInfoObject();
            // The first element is the program path; it goes through the same checks but normally
            // matches no prefix.
            String[] args = System.Environment.GetCommandLineArgs();
            installerArgList = null;

            if (args != null && args.Length > 1)
            {
                foreach (String s in args)
                {
                    // Download & Install Arguments
                    if (s.StartsWith("/di:") && s.Length > 4)
                    {
                        downloadInfo.DownloadURL = s.Substring(4);
                    }

                    // Installer Arguments
                    if (s.StartsWith("/a:") && s.Length > 3)
                    {
                        if (installerArgList == null)
                        {
                            installerArgList = new List<String>();
                        }
                        installerArgList.Add(s.Substring(3));
                    }

                    // No Installer Arguments Default Use
                    if (s.StartsWith("/noargs"))
                    {
                        installerArgList = new List<String>();
                    }

                    // Display name
                    if (s.StartsWith("/n:") && s.Length > 3)
                    {
                        // Repeated /n: values are joined with spaces. For example, /n:My /n:App
                        // gives "My App".
                        if (appName != null && appName.Length > 0)
                        {
                            appName = appName + " " + s.Substring(3);
                        }
                        else
                        {
                            appName = s.Substring(3);
                        }
                    }

                    if (s.StartsWith("/siaq"))
                    {
                        siaq = true;
                    }

                    // Wait/block previous Process ID
                    if (s.StartsWith("/wp:") && s.Length > 4)
                    {                  
                        try
                        {
                            this.wpWaitForProcess = true;
                            this.wpProcId = Convert.ToInt32(s.Substring(4));
                        }
                        catch (Exception ex)
                        {
                            this.wpWaitForProcess = false;
                            this.wpProcId = -1;
                        }
                    }
                }

                // Only a non-empty /di: URL triggers the programmatic install. The other flags
                // still set fields that a later Install click uses.
                if (downloadInfo.DownloadURL != null && downloadInfo.DownloadURL.Length > 0)
                {
                    // Make visible
                    this.Visibility = System.Windows.Visibility.Visible;
                    // The version fields and the skip checkbox have no meaning in this mode, so
                    // they are hidden.
                    this.label_CurrentVer.Visibility = System.Windows.Visibility.Collapsed;
                    this.label_LatestVer.Visibility = System.Windows.Visibility.Collapsed;
                    this.textBox_CurrentVer.Visibility = System.Windows.Visibility.Collapsed;
                    this.textBox_LatestVer.Visibility = System.Windows.Visibility.Collapsed;
                    this.checkVer.Visibility = System.Windows.Visibility.Collapsed;
                    

                    handledArgs = true;
                    DoDownloadAndInstall(downloadInfo, installerArgList);
                }
            }

            return handledArgs;
        }

        /// <summary>
        /// Cancel download button handler
        /// </summary>
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Set first so that a download completion already in progress still takes the
            // cancelled branch.
            isCancelled = true;
            // Checks the download first; the install is cancelled only when no download is
            // running. Either way the matching completion handler later restores the controls.
            if (this.commObj.IsDownloadingFile())
            {
                this.label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_CANCELLING");
                this.commObj.CancelDownload();
            }
            else if (this.installer.IsInstalling())
            {
                this.label_Info.Content = TextManager.GetInstance().GetText("TXT_STARTER_CANCELLING");
                this.installer.CancelInstall();
            }
            this.button_Cancel.IsEnabled = false;
        }

        /// <summary>
        /// Background key event handler
        /// </summary>
        private void Background_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape acts as the Cancel button only while a cancel is possible. The automation
            // peer invokes the button, so it runs through button_Cancel_Click.
            if (e.Key == Key.Escape && this.button_Cancel.IsVisible && this.button_Cancel.IsEnabled)
            {
                AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this.button_Cancel);
                IInvokeProvider provider = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                provider.Invoke();
            }
            else if (e.Key == Key.Escape)
            {
                // Escape with no cancellable operation quits the starter.
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
