#pragma warning disable 1591

using System;
using System.Windows;

namespace BelleNex {
    
    
    /// <summary>
    /// App
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class App : System.Windows.Application {
        
        private System.Windows.Window WpfBugWindow;
        
        private static MainWindow appMainWindow;
        
        private static TX_Text_Control_Words_WPF_Ribbon.MainWindow txMainWindow;
        
        private bool restarting;
        
        private static QuanoRex.Util.SingleInstance si;
        
        private bool _contentLoaded;
        
        // Pinvoke stuff for showing window
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetForegroundWindow(System.IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(System.IntPtr hWnd, uint nCmdShow);
        public static MainWindow TheWindow {
            get {
                return appMainWindow;
            }
            set {
                appMainWindow = value;
            }
        }
        public static TX_Text_Control_Words_WPF_Ribbon.MainWindow TXWindow {
            get {
                return txMainWindow;
            }
            set {
                txMainWindow = value;
            }
        }
        protected override void OnStartup(System.Windows.StartupEventArgs e) {
            base.OnStartup(e);
            foreach (String arg in e.Args) {
                if (arg.Equals("noGUI")) {
                    showGUI = false;
                    break;
                }
                else {
                    showGUI = true;
                }
            }
            
            BelleNex.Properties.Settings.Default.Upgrade();
            SplashWindow splash = new SplashWindow();
            splash.Message = "PrisaRex is starting...";
            splash.SetSplashInfoText();
            splash.Show();
            
            try {
                int language = 1;
                language = BelleNex.Properties.Settings.Default.ApplicationLanguage;
                QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)language);
            }
            catch (System.Configuration.ConfigurationErrorsException ex) {
                if (ex.InnerException != null) {
                    String fileName = ((System.Configuration.ConfigurationErrorsException)(ex.InnerException)).Filename;
                    MessageBoxResult result = System.Windows.MessageBox.Show("PrisaRex has detected that your user settings file has become corrupted. This may be due to a crash or improper exiting of the program. PrisaRex must reset your user settings in order to continue.\n\nClick Yes to reset your user settings and continue.\n\nClick No if you wish to attempt manual repair or to rescue information before proceeding.", "Corrupt user settings", MessageBoxButton.YesNo, MessageBoxImage.Hand);
                    if (result == MessageBoxResult.Yes) {
                        if (fileName.EndsWith("user.config")) {
                            // Delete the corrupt user.config files and restart.
                            System.IO.File.Delete(fileName);
                            QuanoRex.Util.ProfileManager.Instance().SaveProfiles();
                            restarting = true;
                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown(0);
                        }
                    }
                    else {
                        System.Windows.MessageBox.Show("Unknown error user.config file");
                    }
                    
                    return;
                }
                else {
                    throw ex;
                }
            }
            
            try {
                try {
                    String DebugFilePath = QuanoRex.Util.UserData.GetDebugFilePath();
                    // Start the Debug Logging
                    System.Diagnostics.TextWriterTraceListener textWriter = new System.Diagnostics.TextWriterTraceListener(System.IO.File.CreateText(DebugFilePath));
                    System.Diagnostics.Trace.Listeners.Add(textWriter);
                    System.Diagnostics.Trace.AutoFlush = true;
                }
                catch (System.Exception) {
                }
                
                System.Diagnostics.Trace.WriteLine("Start date/time: " + System.DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss"));
                
                if (!this.CheckForRunningQuanoRexApps()) {
                    this.Shutdown();
                    return;
                }
                try {
                    string profilePath = QuanoRex.Util.UserData.GetUserDataPathIncVersion() + "PrisaRexProfiles";
                    if (!System.IO.File.Exists(profilePath)) {
                        string oldPath = QuanoRex.Util.UserData.GetUserDataPathExcVersion() + "1.1.0.0" + System.IO.Path.DirectorySeparatorChar + "PrisaRexProfiles";
                        if (System.IO.File.Exists(oldPath)) {
                            System.IO.File.Copy(oldPath, profilePath);
                        }
                    }
                }
                catch (System.Exception exc) {
                    throw exc;
                }
                
                bool startSingleInstance = true;
                try {
                    si = new QuanoRex.Util.SingleInstance(new System.Guid(QuanoRex.Util.ProgramInfo.AssemblyGuid));
                }
                catch (System.UnauthorizedAccessException) {
                    startSingleInstance = false;
                }
                if (startSingleInstance) {
                    si.windowToFrontEvent += new QuanoRex.Util.SingleInstance.BringWindowToFront(si_windowToFrontEvent);
                    String owner = si.GetOwnerUserName();
                    if (owner != null && !System.Security.Principal.WindowsIdentity.GetCurrent().Name.Equals(owner)) {
                        String alreadycurrentuse = QuanoRex.Util.TextManager.GetInstance().GetText("TXT_ERR_MSG_ALREADY_IN_USE");
                        alreadycurrentuse = alreadycurrentuse + "\nUser: " + owner;
                        String caption = QuanoRex.Util.TextManager.GetInstance().GetText("TXT_ERR_MSG_CAPTION");
                        System.Windows.MessageBox.Show(alreadycurrentuse, caption);
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                    
                    try {
                        // Set the main form
                        appMainWindow = new MainWindow();
                        txMainWindow = new TX_Text_Control_Words_WPF_Ribbon.MainWindow();
                        txMainWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        appMainWindow.InitTrayIcon(QuanoRex.Util.TextManager.GetInstance().GetText("APP_INFO_INITIALIZING"));
                        if (!si._owned) {
                            appMainWindow.UninitTrayIcon();
                        }
                        
                        if (si.IsOwned()) {
                            appMainWindow.InitMainWindow();
                            // Initialize and start the DLL
                            appMainWindow.DoInitQuanoRexHost();
                            System.Diagnostics.Trace.WriteLine("Mutex owner, starting service host");
                            String owner2 = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                            si.StartServiceHost();
                        }
                        else {
                            System.Diagnostics.Trace.WriteLine("NOT owning Mutex, an instance of the application is running. Shutting down.");
                            si.SendCommandLineArgs(e.Args);
                            System.Windows.Application.Current.Shutdown();
                        }
                        
                        if (BelleNex.Properties.Settings.Default.ShowGUI && showGUI) {
                            si.WindowToFront();
                        }
                        splash.Close();
                        // Check for update
                        bool updateInOperation = CheckForUpdate();
                        
                        if (updateInOperation) {
                            si.WindowToFront();
                        }
                    }
                    catch (System.Exception ex) {
                        System.Diagnostics.Trace.WriteLine("OnStartup");
                        System.Diagnostics.Trace.WriteLine("Exception:\n" + ex.Message);
                        System.Diagnostics.Trace.WriteLine("Inner Exception:\n" + (ex.InnerException != null ? ex.InnerException.Message : "null"));
                        throw ex;
                    }
                }
                else {
                    String message = QuanoRex.Util.TextManager.GetInstance().GetText("TXT_ERR_MSG_ALREADY_IN_USE");
                    String caption = QuanoRex.Util.TextManager.GetInstance().GetText("TXT_ERR_MSG_CAPTION");
                    System.Windows.MessageBox.Show(message, caption);
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (System.Exception startupException) {
                System.Windows.MessageBox.Show(startupException.Message);
                this.Shutdown(-1);
            }
        }
        
        /// <summary>
        /// Checks for a C-Pen process on the local machine
        /// </summary>
        /// <returns>True, if no conflicting instance is found</returns>
        private bool CheckForRunningQuanoRexApps() {
            int startPid = -1;
            string startProcName = "";
            QuanoRex.Util.TextManager ctm = QuanoRex.Util.TextManager.GetInstance();
            string[] args = System.Environment.GetCommandLineArgs();
            try {
                foreach (string arg in args) {
                    if (arg.StartsWith("/startpid=")) {
                        startPid = System.Convert.ToInt32(arg.Substring(10));
                    }
                    else if (arg.StartsWith("/startprocname=")) {
                        startProcName = arg.Substring(15);
                    }
                }
            }
            catch {
                startPid = -1;
                startProcName = "";
            }
            if (startPid > -1 && startProcName.Length > 0) {
                System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName(startProcName);
                if (procs != null && procs.Length > 0) {
                    foreach (System.Diagnostics.Process p in procs) {
                        if (p.Id != startPid) {
                            System.Diagnostics.Trace.WriteLine("there is a starter app running, but it was not the starter app that started this app, hence shutdown silently...");
                            return false;
                        }
                    }
                }
            }
            System.Diagnostics.Process[] cpenprocs = System.Diagnostics.Process.GetProcessesByName("QuanoRex");
            if (cpenprocs != null && cpenprocs.Length > 0) {
                String message = ctm.GetText("TXT_ERR_MSG_QUANOREX_ALREADY_IN_USE");
                String caption = ctm.GetText("TXT_ERR_MSG_CAPTION");
                System.Windows.MessageBox.Show(message, caption);
                return false;
            }
            cpenprocs = null;
            cpenprocs = System.Diagnostics.Process.GetProcessesByName("C-Pen");
            if (cpenprocs != null && cpenprocs.Length > 0) {
                String message = ctm.GetText("TXT_ERR_MSG_QUANOREX_ALREADY_IN_USE");
                String caption = ctm.GetText("TXT_ERR_MSG_CAPTION");
                System.Windows.MessageBox.Show(message, caption);
                return false;
            }
            cpenprocs = null;
            cpenprocs = System.Diagnostics.Process.GetProcessesByName("QuanoRex 20");
            if (cpenprocs != null && cpenprocs.Length > 0) {
                String message = ctm.GetText("TXT_ERR_MSG_QUANOREX_ALREADY_IN_USE");
                String caption = ctm.GetText("TXT_ERR_MSG_CAPTION");
                System.Windows.MessageBox.Show(message, caption);
                return false;
            }
            cpenprocs = null;
            cpenprocs = System.Diagnostics.Process.GetProcessesByName("C-Pen 20");
            if (cpenprocs != null && cpenprocs.Length > 0) {
                String message = ctm.GetText("TXT_ERR_MSG_QUANOREX_ALREADY_IN_USE");
                String caption = ctm.GetText("TXT_ERR_MSG_CAPTION");
                System.Windows.MessageBox.Show(message, caption);
                return false;
            }
            cpenprocs = null;
            cpenprocs = System.Diagnostics.Process.GetProcessesByName("CDictionary");
            if (cpenprocs != null && cpenprocs.Length > 0) {
                String message = ctm.GetText("TXT_ERR_MSG_QUANOREX_ALREADY_IN_USE");
                String caption = ctm.GetText("TXT_ERR_MSG_CAPTION");
                System.Windows.MessageBox.Show(message, caption);
                return false;
            }
            cpenprocs = null;
            cpenprocs = System.Diagnostics.Process.GetProcessesByName("PrisaRexWinAppTest");
            if (cpenprocs != null && cpenprocs.Length > 0) {
                String message = ctm.GetText("TXT_ERR_MSG_QUANOREX_ALREADY_IN_USE");
                String caption = ctm.GetText("TXT_ERR_MSG_CAPTION");
                System.Windows.MessageBox.Show(message, caption);
                return false;
            }
            cpenprocs = null;
            return true;
        }
        
        private void si_windowToFrontEvent() {
            GenDelegate d = delegate {
                appMainWindow.ShowSettingsWindow();
                SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(appMainWindow).Handle);
            };
            appMainWindow.Dispatcher.BeginInvoke(d, System.Windows.Threading.DispatcherPriority.Normal);
        }
        
        private void si_ArgsRecieved(string[] args) {
        }
        
        private void Application_Startup(object sender, System.Windows.StartupEventArgs e) {
            System.Diagnostics.Trace.WriteLine("Application_Startup start");
            //There is a bug in WPF that causes the closing of Modal forms closes the whole WPF App!
            //http://support.microsoft.com/default.aspx/kb/318803/en-us
            WpfBugWindow = new System.Windows.Window();
            WpfBugWindow.AllowsTransparency = true;
            WpfBugWindow.Background = System.Windows.Media.Brushes.Transparent;
            WpfBugWindow.WindowStyle = System.Windows.WindowStyle.None;
            WpfBugWindow.Top = 0;
            WpfBugWindow.Left = 0;
            WpfBugWindow.Width = 1;
            WpfBugWindow.Height = 1;
            WpfBugWindow.ShowInTaskbar = false;

            WpfBugWindow.Loaded += new System.Windows.RoutedEventHandler(WpfBugWindow_Loaded);

            WpfBugWindow.Show();
            System.Diagnostics.Trace.WriteLine("Application_Startup end");
        }
        
        private void WpfBugWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Interop.WindowInteropHelper wndHelper = new System.Windows.Interop.WindowInteropHelper((System.Windows.Window)sender);
            int exStyle = (int)QuanoRex.Util.User32.GetWindowLong(wndHelper.Handle, QuanoRex.Util.User32.GWL_EXSTYLE);
            
            exStyle |= QuanoRex.Util.User32.WS_EX_TOOLWINDOW;
            QuanoRex.Util.User32.SetWindowLong(wndHelper.Handle, QuanoRex.Util.User32.GWL_EXSTYLE, (System.IntPtr)exStyle);
        }
        
        private void Application_Exit(object sender, System.Windows.ExitEventArgs e) {
            if (restarting != true) {
                if (WpfBugWindow != null) {
                    WpfBugWindow.Close();
                    WpfBugWindow = null;
                }
            }
            if (si != null) {
                si.Dispose();
            }
            si = null;
            System.Diagnostics.Trace.WriteLine("GC collect");
            System.GC.Collect();
            System.Diagnostics.Trace.WriteLine("GC WaitForPendingFinalizers");
            System.GC.WaitForPendingFinalizers();
            System.Diagnostics.Trace.WriteLine("Application_Exit");
        }
        
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            new QuanoRex.Util.ThreadExceptionHandler().ApplicationThreadException(e.Exception);
            this.Shutdown(-1);
            e.Handled = true;
        }
        
        /// <summary>
        /// Checks for an update. No update check is currently performed.
        /// </summary>
        /// <returns>True if update is in operation.</returns>
        private bool CheckForUpdate() {
            return false;
        }
        
        /// <summary>
        /// Gets PrisaRex version, ex 12 (1.2.yyyymmdds). This workaround takes the 
        /// two fisrt numbers (major and minor) and creates a number.
        /// </summary>
        private int GetPrisaRexVersion() {
            System.Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            string versionString;
            versionString = version.Major.ToString() + version.Minor.ToString();
            return System.Convert.ToInt16(versionString);
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
            this.Exit += new System.Windows.ExitEventHandler(this.Application_Exit);
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.App_DispatcherUnhandledException);
            System.Uri resourceLocater = new System.Uri("/JalriNix;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.STAThreadAttribute()]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        private bool showGUI = true;
    }
}

#pragma warning restore 1591
