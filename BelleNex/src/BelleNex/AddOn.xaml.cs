/*
 * Shows one add-on entry built from an application info object: its name, an install button, and a
 * start button that is visible only when the add-on's profile points to an assembly file that
 * exists. UpdateGUI reads AppObj without a null check, so AppObj must be set before it is called,
 * and it runs its work on the UI thread through the dispatcher. Installing bumps a web counter on
 * a background thread, launches an external starter process with download arguments, and then
 * saves and shuts the application down. Button texts come from the text manager at construction
 * and again on every language change event.
 */
using QuanoRex.Util;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;



namespace BelleNex
{
    /// <summary>
    /// Interaction logic for AddOn.xaml
    /// </summary>
    public partial class AddOn : UserControl, ITextManagerInterface
    {
        private bool isInstalled;
        private ApplicationInfoObject appObj;
        private int addonid;
        
        public AddOn()
        {
            InitializeComponent();
            MainWindow.applicationLanguageChangeEvent += MainWindow_applicationLanguageChangeEvent;
            this.UpdateUITexts();
        }

        public bool IsInstalled
        {
            get { return isInstalled; }
            set { isInstalled = value;  }
        }

        public ApplicationInfoObject AppObj
        {
            get { return appObj; }
            set { appObj = value; }
        }

        public int Addonid
        {
            get { return addonid; }
            set { addonid = value; }
        }

        public void UpdateGUI()
        {
            GenDelegate DoUpdateGUI = delegate()
            {
                System.Diagnostics.Trace.WriteLine("AddOn::UpdateGUI");
                AddOnNameText.Text = AppObj.ApplicationName;
                // IsInstalled is recomputed on each call, so it reflects the file system at that
                // moment.
                IsInstalled = CheckProfile(AppObj.Id);
                if (IsInstalled)
                {
                    StartBtn.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    StartBtn.Visibility = System.Windows.Visibility.Hidden;
                }
            };
            // Invoke blocks the caller until the delegate has run on the UI thread, so UpdateGUI
            // can be called from worker threads.
            this.Dispatcher.Invoke(DoUpdateGUI, DispatcherPriority.Normal, new object[0]);
        }

        private bool CheckProfile(String profile)
        {
            // Yields false when no profile settings load (null) or when the add-on assembly path
            // does not exist as a file.
            QuanoRexProfileSettings settings= ProfileManager.Instance().LoadProfile(profile);
            if (settings != null)
            {
                return File.Exists(settings.AddonAssemblyPath);
            }
            return false;
        }

        private void InstallAddOn_Click(object sender, RoutedEventArgs e)
        {
            String message = TextManager.GetInstance().GetText("ADDONS_INSTALL_QUESTION");
            
            // Only a Yes answer proceeds; any other answer leaves everything unchanged.
            MessageBoxResult res = MessageBox.Show(message, "C-Pen Core", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                // The cursor is saved so it is restored after both the normal path and a caught
                // exception.
                Cursor previousCursor = this.Cursor;
                try
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    QuanoRexWebComm commObj = new QuanoRexWebComm(null);
                    if (appObj != null)
                    {
                        Thread counterThread;
                        // The counter increment runs off the UI thread while the starter arguments
                        // are built.
                        counterThread = new Thread(delegate()
                        {
                            commObj.IncreaseAddonWebCounter(appObj.Id);
                        });
                        counterThread.Start();
                        
                        string newversion = appObj.Version;
                        TextManager texts = TextManager.GetInstance();

                        System.Diagnostics.Process starterProcess = new System.Diagnostics.Process();

                        starterProcess.StartInfo.FileName = MainWindow.GetExecutingApplicationFolder() + "\\" + "JalriNixStarter.exe";
                        // A non-empty Extra1 replaces the default switches entirely; otherwise an
                        // application named Foo yields arguments /di:URL /a:/norestart "/n:Foo".
                        if(appObj.Extra1!=null && appObj.Extra1.Length>0)
                        {
                            starterProcess.StartInfo.Arguments = "/di:" + appObj.DownloadURL + " " + appObj.Extra1;
                        }
                        else
                        {
                            starterProcess.StartInfo.Arguments = "/di:" + appObj.DownloadURL + " /a:/norestart "+ "\"/n:" + appObj.ApplicationName + "\"";
                        }
                        // Waits at most three seconds for the counter call, and aborts it if it is
                        // still running, so installation is not held up by the web request.
                        counterThread.Join(3000);
                        if (counterThread.IsAlive)
                        {
                            counterThread.Abort();
                        }
                        // The starter is launched only after the counter thread has finished or
                        // been aborted.
                        starterProcess.Start();

                        GenDelegate delInstallStart = delegate ()
                        {
                            App.TheWindow.SaveAndUnInit();
                            System.Windows.Application.Current.Shutdown();
                        };
                        // BeginInvoke queues the save and shutdown to run after this handler
                        // returns, not inside it.
                        this.Dispatcher.BeginInvoke(delInstallStart, DispatcherPriority.Normal, new object[0]);
                    }
                    else
                    {

                        message = TextManager.GetInstance().GetText("APP_VERSION_CHECK_FAIL");
                        MessageBox.Show(message, "C-Pen Core", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No);
                        
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the install block, including a failed process start, is
                    // reported with its message appended to the download failure text.
                    message = TextManager.GetInstance().GetText("ADDONS_FAILED_TO_DOWNLOAD");
                    message = message + "\n" + ex.Message;
                    MessageBox.Show(message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No);
                }
                this.Cursor = previousCursor;
            }
        }

        private void MainWindow_applicationLanguageChangeEvent()
        {
            UpdateUITexts();
        }

        public void UpdateUITexts()
        {
            TextManager texts = TextManager.GetInstance();

            this.InstallBtn.Content = texts.GetText("ADDONS_BUTTON");
            this.StartBtn.Content = texts.GetText("ADDONS_BUTTON_START");
        }

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AppObj != null)
            {
                // If the add-on cannot be started, the default profile is made active instead.
                if (!App.TheWindow.TryStartAddOn(AppObj.Id, false))
                {
                    App.TheWindow.SetDefaultAsActiveProfile();
                }
            }
        }

        internal void SetAddOnToolTip(String info)
        {
            AddOnNameText.ToolTip = info;
        }
    }
}
