using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Media;
using System.Text;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using QuanoRex;
using QuanoRex.Util;
using QuanoRex.PluginService;
using DorvaRel;
using BelleNex.Util;
using MessageBox = System.Windows.Forms.MessageBox;
using Cursor = System.Windows.Input.Cursor;
using MessageBoxButton = System.Windows.MessageBoxButton;
using QuanoRexMessageBox = QuanoRex.Util.QuanoRexMessageBox;
using QuanoRexDefaultSettings = BelleNex.Properties.Settings;
using System.ComponentModel;

using KeyEventHandler = System.Windows.Input.KeyEventHandler;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, QuanoRex.Util.ITextManagerInterface
    {
        #region Fields
        /// <summary>
        /// Set true when a pad button press is accepted and cleared by the scan-stop event, so a
        /// held or repeated pad button is acted on only once per scan cycle.
        /// </summary>
        private bool atButtonDown;
        /// <summary>
        /// True after a pad event or pad button press; while set, scan failures show no splash and
        /// play no sound, and it is cleared again at the end of the scan-fail handler.
        /// </summary>
        private bool cpadScan;
        /// <summary>
        /// Stays false until the first text, barcode or failure arrives; while false, a scan start
        /// shows the initializing splash instead of the normal progress message.
        /// </summary>
        private static Boolean firstScanSplashShown = false;
        /// <summary>
        /// Default progress text, replaced by the localized string each time UpdateUITexts runs.
        /// </summary>
        private String scanStartText = "Scanning";
        private String scanFailText = "Scan Failed";
        /// <summary>
        /// Current text-to-speech voice; null means the quiet option is selected and is passed on
        /// to the speech wrapper as such.
        /// </summary>
        private VoiceInfo globalTtsVoice;
        /// <summary>
        /// Connection state shared by all host callbacks; its PropertyChanged is wired in the
        /// constructor and drives the tray icon, menu and plugin notifications.
        /// </summary>
        private DorvaRel.PenConnectionStatus myPenConnectionStatus = new PenConnectionStatus();
        private static ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
        /// <summary>
        /// Lock object that keeps two double-click handlers from toggling the read mode at the same
        /// time.
        /// </summary>
        private Object handlingButtonClickSyncObj = new Object();
        private static readonly QuanoRexPluginService pluginService = new QuanoRexPluginService();

        /// <summary>
        /// Holds "-----" while the connected pen has no Bluetooth, otherwise the last reported
        /// charge as text such as "80%".
        /// </summary>
        private String batteryStatus = "-----";

        /// <summary>
        /// Parameterless delegate type used to cast an anonymous method so it can be passed to
        /// Dispatcher.Invoke.
        /// </summary>
        delegate void delNoParam();

        /// <summary>
        /// When false, closing the window only hides it; SaveAndUnInit sets it true, after which
        /// closing proceeds and the host event handlers stop reacting.
        /// </summary>
        private static bool closeForReal = true;

        /// <summary>
        /// Read in Window_Loaded to decide whether the pad and add-on menu buttons are shown.
        /// </summary>
        public static bool IsAdvancedMode { get; set; }

        /// <summary>
        /// One shared splash instance reused for both the scanning and the scan-failed messages,
        /// hidden before each new message.
        /// </summary>
        private static SplashWindow scanSplashWindow = new SplashWindow();
        /// <summary>
        /// Created only on the dispatcher thread, on the first scan start or by the hidden barcode
        /// toggle, and closed when the first scan result arrives.
        /// </summary>
        private static SplashWindow initSplashWindow;

        private static QuanoRexHost quanorexHost = new QuanoRexHost();

        private bool btInitialized = false;
        private bool connectedPenHasBT = false;

        internal static event StringDelegate batteryStatusEvent;
        internal static event GenDelegate applicationLanguageChangeEvent;
        internal static event TrueFalseDelegate quanorexHostInitEvent;

        /// <summary>
        /// Each player's path is the assembly folder joined with a fixed file name; playback errors
        /// are caught where Play is called, not here.
        /// </summary>
        private static SoundPlayer failScanSound = new SoundPlayer(string.Format("{0}\\{1}", UserData.GetAssemblyPath(), "ocr_fail.wav"));
        private static SoundPlayer okScanSound = new SoundPlayer(string.Format("{0}\\{1}", UserData.GetAssemblyPath(), "ocr_ok.wav"));
        private static SoundPlayer infoSound = new SoundPlayer(string.Format("{0}\\{1}", UserData.GetAssemblyPath(), "info.wav"));

        private bool isCharging = false;
        /// <summary>
        /// Fires every 15 seconds once host initialization succeeds and restarts Bluetooth
        /// initialization while no pen is connected.
        /// </summary>
        private System.Timers.Timer chkBtTimer;
        private Thread quanorexHostThread;
        /// <summary>
        /// One-shot 400 ms window after a first pen-button click; a second click while it is still
        /// enabled marks the press as a double click.
        /// </summary>
        private System.Timers.Timer quanorexButtonTimer;
        private Boolean quanorexButtonDoubleClick;
        internal static event GenDelegate BTInitializedEvent;
        /// <summary>
        /// True means no Bluetooth init thread should be running: StartInitBTThread only starts a
        /// thread when it is true and flips it to false, and the thread loop ends once it turns
        /// true again.
        /// </summary>
        private static bool stopBTInitThread = true;
        /// <summary>
        /// Reset when the Bluetooth thread starts and set when it exits; shutdown and pairing wait
        /// on it, with a timeout, before touching the host.
        /// </summary>
        private static ManualResetEvent btInitThreadStop = new ManualResetEvent(false);

        /// <summary>
        /// One-shot 60-second timer that clears the hidden key-sequence counters and the logging
        /// flag.
        /// </summary>
        private System.Timers.Timer secretKeyTimer;
        /// <summary>
        /// One-shot 1-second timer that resets the counter of B key presses used to toggle barcode
        /// support.
        /// </summary>
        private System.Timers.Timer enableBarcodeTimer;
        private int enableBarcodeCounter = 0;

        private Main main;

        private NotifyIcon trayIcon;
        /// <summary>
        /// Created once on the first menu rebuild and attached to the tray icon; later rebuilds
        /// only replace its items.
        /// </summary>
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem menuItemStatusBt;
        private ToolStripMenuItem menuItemStatusUsb;
        private ToolStripMenuItem menuItemStatusBattery;

        private ToolStripMenuItem menuItemOpen;
        private ToolStripMenuItem menuItemExit;
        private ToolStripMenuItem menuItemStatusHead;
        private ToolStripMenuItem menuItemProfileHead;
        private ToolStripMenuItem menuItemAppSettings;
        private ToolStripMenuItem menuItemAppsHead;
        private ToolStripMenuItem menuItemDict;
        private ToolStripMenuItem menuItemTranslate;
        private ToolStripMenuItem menuItemTts;
        private ToolStripMenuItem menuItemMagnifier;
        private ToolStripMenuItem menuItemTsxEditor;
        private ToolStripMenuItem menuItemTextRules;
        private ToolStripMenuItem menuItemFncBtn;
        private ToolStripMenuItem menuItemTextSeparator;
        private ToolStripMenuItem menuItemTextToCursor;
        private ToolStripMenuItem menuItemCDirect;
        private ToolStripMenuItem menuItemShortLang;

        private ToolStripSeparator separator1;
        private ToolStripSeparator separator2;
        private ToolStripSeparator separator3;
        private ToolStripSeparator separator4;
        private ToolStripSeparator separator5;
        private ToolStripSeparator separator6;

        /// <summary>
        /// Voice ids already seen; the first UpdateTTSVoices call seeds it so that only voices
        /// installed later count as new.
        /// </summary>
        private List<String> voices;
        private static Object PenStatuslocker = new Object();
        /// <summary>
        /// True while the add-on start question is on screen; incoming text and barcodes are
        /// dropped during that time.
        /// </summary>
        private bool ignoreScan = false;
        /// <summary>
        /// Keeps two scan-start callbacks from updating the splash windows at the same time.
        /// </summary>
        private static System.Threading.Mutex scanMutex = new System.Threading.Mutex();
        /// <summary>
        /// Guards every call that initializes or uninitializes Bluetooth support in the host.
        /// </summary>
        private static object InitBTlocker = new object();
        /// <summary>
        /// Makes the check of stopBTInitThread and the start of a new thread one atomic step.
        /// </summary>
        private static object StartInitBTlocker = new object();
        /// <summary>
        /// Ensures the low-battery balloon appears at most once per run.
        /// </summary>
        private bool LowBatteryStatusShownOnce = false;
        private bool quietShutDown = false;
        /// <summary>
        /// Keeps the add-on start question from being asked more than once per active profile; the
        /// profile-change handler resets it.
        /// </summary>
        private bool askToStartAddOn = false;
        /// <summary>
        /// Keeps an automatic add-on launch from being retried more than once per active profile;
        /// reset on profile change.
        /// </summary>
        private bool tryStartAddOn = false;
        private bool secretLogKeyPressed = false;
        /// <summary>
        /// Counts right-Ctrl presses on the menu button; more than one sets secretLogKeyPressed
        /// until the 60-second timer resets it.
        /// </summary>
        private int secretLogKeyCounter = 0;
        #endregion
        #region Properties
        /// <summary>
        /// Assigning a voice also forwards it to the speech wrapper right away, null included, so
        /// the stored voice and the engine's language stay in step.
        /// </summary>
        public VoiceInfo GlobalTTSVoice
        {
            get { return globalTtsVoice; }
            set
            {
                globalTtsVoice = value;
                SVOX.SVOXWrapper.Instance().SetLanguage(globalTtsVoice);
            }
        }

        public static ThreadExceptionHandler ExHandler
        {
            get { return MainWindow.exHandler; }
            set { MainWindow.exHandler = value; }
        }

        public QuanoRexPluginService PluginService
        {
            get { return MainWindow.pluginService; }
        }

        public bool CloseForReal
        {
            get { return closeForReal; }
            set { closeForReal = value; }
        }

        public SplashWindow ScanSplashWindow
        {
            get { return scanSplashWindow; }
            set { scanSplashWindow = value; }
        }

        /// <summary>
        /// Gives other classes access to the single static host instance shared by the whole
        /// application.
        /// </summary>
        public static QuanoRexHost GetQuanoRexHostInstance()
        {
            return quanorexHost;
        }

        public bool BtInitialized
        {
            get { return btInitialized; }
            set { btInitialized = value; }
        }

        public bool ConnectedPenHasBT
        {
            get { return connectedPenHasBT; }
            set { connectedPenHasBT = value; }
        }

        public String BatteryStatus
        {
            get { return batteryStatus; }
            set { batteryStatus = value; }
        }


        public bool IsCharging
        {

            get { return isCharging; }
            set { isCharging = value; }
        }

        public PenConnectionStatus MyPenConnectionStatus
        {
            get { return myPenConnectionStatus; }
            set { myPenConnectionStatus = value; }
        }
        #endregion Propoerties

        /// <summary>
        /// Reads connection state straight from the wrapper, not from myPenConnectionStatus;
        /// returns null when no pen is connected, otherwise a line such as "&lt;model label&gt; M1
        /// &lt;serial label&gt; S1" built from the localized labels.
        /// </summary>
        internal String GetConnectionToolTipText()
        {
            String retVal = null;
            if (PrisaRex.PrisaRexWrapper.IsPenConnected())
            {
                retVal = TextManager.GetInstance().GetText("STATUS_TOOLTIP_MODEL") + " " + GetPenModel() + " " +
                         TextManager.GetInstance().GetText("STATUS_TOOLTIP_SERIAL") + " " + GetPenSerialNr();
            }
            return retVal;
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the caller returns only after the menu text has
        /// changed; the null check covers calls made before the first menu rebuild has created the
        /// item.
        /// </summary>
        internal void SetMenuBtStatus(String text)
        {
            GenDelegate d = delegate
            {
                if (menuItemStatusBt != null)
                {
                    menuItemStatusBt.Text = text;
                    menuItemStatusBt.ToolTipText = GetConnectionToolTipText();
                }
            };
            Dispatcher.Invoke(d, null);
        }

        internal void SetMenuUsbStatus(String text)
        {
            GenDelegate d = delegate
            {
                if (menuItemStatusUsb != null)
                {
                    menuItemStatusUsb.Text = text;
                    menuItemStatusUsb.ToolTipText = GetConnectionToolTipText();
                }
            };
            Dispatcher.Invoke(d, null);
        }

        /// <summary>
        /// Same pattern as the Bluetooth and USB setters but without a connection tooltip.
        /// </summary>
        internal void SetMenuBatteryStatus(String text)
        {
            GenDelegate d = delegate
            {
                if (menuItemStatusBattery != null)
                {
                    menuItemStatusBattery.Text = text;
                }
            };
            Dispatcher.Invoke(d, null);
        }

        /// <summary>
        /// Status strings composed by UpdateToolTipText and reused for the menu entries and the
        /// tray tooltip.
        /// </summary>
        private string trayIconToolTipText = "";
        private string readModeToolTip = "";
        private string btStatusToolTip = "";
        private string usbStatusToolTip = "";
        private string batStatusToolTip = "";

        public string TrayIconToolTipText
        {
            get
            {
                return trayIconToolTipText;
            }
            set
            {
                trayIconToolTipText = value;
            }
        }

        public string ReadModeToolTip
        {
            get
            {
                return readModeToolTip;
            }
            set
            {
                readModeToolTip = value;
            }
        }

        public string BtStatusToolTip
        {
            get
            {
                return btStatusToolTip;
            }
            set
            {
                btStatusToolTip = value;
            }
        }

        public string UsbStatusToolTip
        {
            get
            {
                return usbStatusToolTip;
            }
            set
            {
                usbStatusToolTip = value;
            }
        }

        public string BatStatusToolTip
        {
            get
            {
                return batStatusToolTip;
            }
            set
            {
                batStatusToolTip = value;
            }
        }

        /// <summary>
        /// Major OS version captured once; below 6 the automatic speech path uses blocking
        /// synthesis instead of SpeakText.
        /// </summary>
        private int oSVersion = Environment.OSVersion.Version.Major;

        /// <summary>
        /// Only hooks events; controls do not exist until InitMainWindow calls InitializeComponent,
        /// so that method must run before the window is used. Every instance adds another handler
        /// to the static init event.
        /// </summary>
        public MainWindow()
        {
            this.CloseForReal = false;

            MyPenConnectionStatus.PropertyChanged += new PropertyChangedEventHandler(MyPenConnectionStatus_PropertyChanged);

            MainWindow.quanorexHostInitEvent += new TrueFalseDelegate(MainWindow_quanorexHostInitEvent);
        }

        /// <summary>
        /// Creates the controls, applies stored settings and builds the timers and subscriptions;
        /// ReadAppSettings must come before the language is applied because it may replace the
        /// default language value, and the language must be set before UpdateUITexts reads any
        /// text.
        /// </summary>
        public void InitMainWindow()
        {
            this.InitializeComponent();

            // Support logging starts off on every launch; only opening the support e-mail panel
            // turns it on.
            CurAppSettings.EnableSupportLog = false;

            // On screens shorter than 768 pixels the window is shrunk to 500 pixels high so it
            // fits.
            if (SystemParameters.PrimaryScreenHeight < 768)
            {
                this.Height = 500;
            }
            // Hides every panel and then shows only the pen settings panel as the start page.
            SetVisibilityCollapsed();
            this.PenSettingsCtrl.Visibility = System.Windows.Visibility.Visible;
            ReadAppSettings();

            IsAdvancedMode = CurAppSettings.AdvancedMode;

            TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            AbbyyLangManager.Initialize((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            UserData.SetInputLang();
            ScanRules.GetInstance().SetScanRules(ScanRules.ScanMode.DEFAULT, CurAppSettings.ScanRulesDefault);

            // The first call only records the voices already installed, so none of them is treated
            // as newly installed.
            UpdateTTSVoices();

            this.atButtonDown = false;
            this.UpdateUITexts();

            // The Bluetooth retry timer is built here but only started after the host SDK has
            // initialized successfully.
            this.chkBtTimer = new System.Timers.Timer();
            this.chkBtTimer.Elapsed += new ElapsedEventHandler(chkBtTimer_Elapsed);
            this.chkBtTimer.Interval = 15000;

            // AutoReset false makes it one-shot; its Enabled flag doubles as the "waiting for a
            // second click" state read by the button handler.
            this.quanorexButtonTimer = new System.Timers.Timer(400);
            this.quanorexButtonTimer.Enabled = false;
            this.quanorexButtonTimer.AutoReset = false;
            this.quanorexButtonTimer.Elapsed += new ElapsedEventHandler(quanorexButtonTimer_Elapsed);

            // Profile changes, list changes and edits all lead back to a menu rebuild so the tray
            // menu matches the profile set.
            ProfileManager.activeProfileUpdatedEvent += new ActiveProfileUpdatedDelegate(ProfileManager_activeProfileChangeEvent);
            ProfileManager.profileListChangeEvent += new ProfileListChangeDelegate(ProfileManager_profileListChangeEvent);
            ProfileManager.profileChanged += new ProfileChanged(ProfileManager_profileChanged);

            // Application exit is only logged; the actual cleanup happens in SaveAndUnInit.
            System.Windows.Application.Current.Exit += new ExitEventHandler(Current_Exit);

            this.secretKeyTimer = new System.Timers.Timer();
            this.secretKeyTimer.Elapsed += new ElapsedEventHandler(secretKeyTimer_Elapsed);
            this.secretKeyTimer.Interval = 60000;
            this.secretKeyTimer.AutoReset = false;

            // One-shot one-second timer, restarted after each B press, that clears the barcode
            // toggle counter.
            this.enableBarcodeTimer = new System.Timers.Timer();
            this.enableBarcodeTimer.Elapsed += new ElapsedEventHandler(enableBarcodeTimer_Elapsed);
            this.enableBarcodeTimer.Interval = 1000;
            this.enableBarcodeTimer.AutoReset = false;

            // Any change to a setting is persisted immediately through the handler below.
            CurAppSettings.PropertyChanged += new PropertyChangedEventHandler(CurAppSettings_PropertyChanged);
        }

        /// <summary>
        /// Rebuilds the tray menu from the current profile list after a profile is edited or
        /// removed.
        /// </summary>
        private void ProfileManager_profileChanged()
        {
            //USED WHEN PROFILES ARE CHANGED OR DELETED
            RecreateContextMenuStrip(ProfileManager.Instance().GetProfiles());
        }

        /// <summary>
        /// Saving on every property change means settings persist even if the process ends without
        /// a clean shutdown.
        /// </summary>
        private void CurAppSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CurAppSettings.Save();
        }


        /// <summary>
        /// Walks the installed voices and assigns the one whose id equals the stored global voice
        /// id; if several match, the last wins, and if none matches the current voice is left
        /// unchanged.
        /// </summary>
        public void SetVoice()
        {
            IList<VoiceInfo> voices = SVOX.SVOXWrapper.GetInstalledVoices();

            foreach (VoiceInfo voice in voices)
            {
                if (voice.Id.Equals(CurAppSettings.TtsVoiceGlobal))
                {
                    GlobalTTSVoice = voice;
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread 400 ms after the first click; by then the button handler has had
        /// the chance to set the double-click flag, so the handler chosen here reflects one or two
        /// clicks, and the flag is cleared for the next press.
        /// </summary>
        private void quanorexButtonTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            GenDelegate d = delegate
            {
                if (this.quanorexButtonDoubleClick)
                {
                    this.HandleButtonDoubleClick();
                }
                else
                {
                    this.HandleButtonSingleClick();
                }
                this.quanorexButtonDoubleClick = false;
            };
            this.Dispatcher.BeginInvoke(d, DispatcherPriority.Send);
        }

        /// <summary>
        /// Handles one function-button press. If the add-on question is asked and the add-on
        /// starts, the press is consumed. Otherwise the action depends on whether one of this
        /// program's own windows has focus: if so, Tab and Enter always go through the CDirect
        /// wrapper; if not, the stored text-entry method picks either control characters through
        /// CDirect or key names through TextToCursor, and OFF sends nothing.
        /// </summary>
        private void HandleButtonSingleClick()
        {

            if (!checkIfAskToStartAddOn())
            {
                if (IsApplicationActive())
                {
                    switch (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode)
                    {
                        case FunctionButtonMode.FunctionButtonBehavior.NOTHING:
                            break;

                        // Inside this program's own windows, Tab and Enter are sent through the
                        // CDirect wrapper whatever the text-entry setting is.
                        case FunctionButtonMode.FunctionButtonBehavior.TAB: CDirect.CDirectWrapper.SendTextToCursor("\t"); break;

                        case FunctionButtonMode.FunctionButtonBehavior.ENTER: CDirect.CDirectWrapper.SendTextToCursor(Environment.NewLine); break;

                        // Escape and Backspace use key-name strings even when this program has
                        // focus.
                        case FunctionButtonMode.FunctionButtonBehavior.ESC: TextToCursor.SendStringWait("{ESC}"); break;

                        // The profile's custom string goes through SendTextToCursor, which applies
                        // the text-entry setting itself; a null string sends nothing.
                        case FunctionButtonMode.FunctionButtonBehavior.STRING: if (ProfileManager.Instance().ActiveProfile.FunctionButtonString != null) SendTextToCursor(ProfileManager.Instance().ActiveProfile.FunctionButtonString);
                            break;

                        case FunctionButtonMode.FunctionButtonBehavior.BACKSPACE: TextToCursor.SendStringWait("{BACKSPACE}"); break;
                    }
                }
                else
                {
                    switch (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode)
                    {
                        case FunctionButtonMode.FunctionButtonBehavior.NOTHING: break;

                        case FunctionButtonMode.FunctionButtonBehavior.TAB:
                            // Outside the program the setting decides: CDIRECT sends the raw tab
                            // character, STANDARD sends the key name, and any other value, OFF
                            // included, sends nothing.
                            if (CurAppSettings.CDirect == (int)TextToCursorMethod.CDIRECT) { CDirect.CDirectWrapper.SendTextToCursor("\t"); }
                            else if (CurAppSettings.CDirect == (int)TextToCursorMethod.STANDARD) { TextToCursor.SendStringWait("{TAB}"); }
                            break;

                        case FunctionButtonMode.FunctionButtonBehavior.ENTER:
                            if (CurAppSettings.CDirect == (int)TextToCursorMethod.CDIRECT) { CDirect.CDirectWrapper.SendTextToCursor(Environment.NewLine); }
                            else if (CurAppSettings.CDirect == (int)TextToCursorMethod.STANDARD) { TextToCursor.SendStringWait("{ENTER}"); }
                            break;

                        case FunctionButtonMode.FunctionButtonBehavior.ESC:
                            // CDIRECT mode sends the escape control character, STANDARD the named
                            // key.
                            if (CurAppSettings.CDirect == (int)TextToCursorMethod.CDIRECT) { CDirect.CDirectWrapper.SendTextToCursor("\x1B"); }
                            else if (CurAppSettings.CDirect == (int)TextToCursorMethod.STANDARD) { TextToCursor.SendStringWait("{ESC}"); }
                            break;

                        case FunctionButtonMode.FunctionButtonBehavior.STRING: if (ProfileManager.Instance().ActiveProfile.FunctionButtonString != null) { SendTextToCursor(ProfileManager.Instance().ActiveProfile.FunctionButtonString); }
                            break;

                        case FunctionButtonMode.FunctionButtonBehavior.BACKSPACE:
                            // CDIRECT mode sends the backspace control character "\b".
                            if (CurAppSettings.CDirect == (int)TextToCursorMethod.CDIRECT) { CDirect.CDirectWrapper.SendTextToCursor("\b"); }
                            else if (CurAppSettings.CDirect == (int)TextToCursorMethod.STANDARD) { TextToCursor.SendStringWait("{BACKSPACE}"); }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// When the double-click mode is TEXTBARCODE, flips the read mode: BARCODE becomes
        /// TEXTANDDIGITS and TEXTANDDIGITS becomes BARCODE; any other mode, OCRA for example, ends
        /// up as TEXTANDDIGITS. It then plays the info sound if the profile allows sounds and
        /// refreshes the tray icon, which shows a separate barcode icon.
        /// </summary>
        private void HandleButtonDoubleClick()
        {
            lock (this.handlingButtonClickSyncObj)
            {
                dbg_msg.trace("DoubleClick");
                if (ProfileManager.Instance().ActiveProfile.ClickClickMode.Mode == DoubleClickMode.DoubleClickBehavior.TEXTBARCODE)
                {
                    // Starts from TEXTANDDIGITS so that any mode not matched below falls back to
                    // it.
                    ReadMode readMode = new ReadMode(ReadMode.QuanoRexReadingMode.TEXTANDDIGITS);
                    if (ProfileManager.Instance().ActiveProfile.PenReadMode.Mode == ReadMode.QuanoRexReadingMode.BARCODE) readMode = new ReadMode(ReadMode.QuanoRexReadingMode.TEXTANDDIGITS);
                    else if (ProfileManager.Instance().ActiveProfile.PenReadMode.Mode == ReadMode.QuanoRexReadingMode.TEXTANDDIGITS) readMode = new ReadMode(ReadMode.QuanoRexReadingMode.BARCODE);
                    ProfileManager.Instance().ActiveProfile.PenReadMode = readMode;
                }
                try
                {
                    // Sound errors are logged and never stop the mode switch.
                    if (ProfileManager.Instance().ActiveProfile.PlaySound) infoSound.Play();
                }
                catch (Exception ex)
                {
                    dbg_msg.trace("Cannot play sound: " + ex.Message);
                }

                // The icon depends on the read mode, so it is refreshed right after the toggle.
                trayIcon.Icon = this.GetCurrentConnectedIcon();
            }
        }

        #region Event Handlers
        /// <summary>
        /// Shows the pad and add-on buttons only in advanced mode; any exception while loading is
        /// passed to the exception handler and ends the application.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                dbg_msg.trace("Window_Loaded start");
                if (!IsAdvancedMode)
                {
                    this.CPadMenuBtn.Visibility = System.Windows.Visibility.Collapsed;
                    this.AddOnsMenuBtn.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.CPadMenuBtn.Visibility = System.Windows.Visibility.Visible;
                    this.AddOnsMenuBtn.Visibility = System.Windows.Visibility.Visible;
                }
                dbg_msg.trace("Window_Loaded end");
            }
            catch (Exception ex)
            {
                exHandler.ApplicationThreadException(ex);
                dbg_msg.trace("Shutdown()");
                System.Windows.Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// Runs on a timer thread every 15 seconds and only retries Bluetooth while no pen is
        /// connected; if an init thread is already running, the restart request has no effect.
        /// </summary>
        private void chkBtTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.MyPenConnectionStatus.PenConnected == false)
            {
                dbg_msg.trace("chkBtTimer_Elapsed - PenConnected = true; trying to reinit bt");
                this.ReInitBT();
            }
        }

        /// <summary>
        /// Settings and profiles are saved on every close attempt. Unless CloseForReal is set, the
        /// close is cancelled and the window hides to the tray, Minimize is recorded, and the
        /// one-time hide notice appears.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CurAppSettings.Save();
            ProfileManager.Instance().SaveProfiles();

            dbg_msg.trace("Window_Closing");
            if (App.TheWindow.CloseForReal)
            {
                return;
            }
            else
            {
                e.Cancel = true;

                Hide();

                CurAppSettings.Minimize = true;
                ShowHideWindowInfoMessage();
            }
        }
        #endregion Event Handlers

        /// <summary>
        /// Shows the "window hidden" notice for five seconds only once; the persisted
        /// HideWindowShown flag keeps it from appearing on later closes or runs.
        /// </summary>
        private void ShowHideWindowInfoMessage()
        {
            if (!CurAppSettings.HideWindowShown)
            {
                String msg = TextManager.GetInstance().GetText("APP_INFO_HIDE_WINDOW_INFO");
                SplashWindow sw = new SplashWindow();
                sw.Message = msg;
                sw.ShowSplash(true, 5000);
                CurAppSettings.HideWindowShown = true;
                CurAppSettings.Save();
            }
        }
        /// <summary>
        /// Attaches every host event handler before initializing the SDK, so each call adds another
        /// set of handlers to the static events. On success it sets the SDK log level, marks an
        /// already attached pen as connected over both pen and USB, loads the stored voice, and
        /// starts Bluetooth initialization and its retry timer; on failure it returns false and
        /// none of those steps run.
        /// </summary>
        private bool InitializeQuanoRexHost()
        {
            QuanoRexHost.penConnectionEvent += new PenConnectionDelegate(this.QuanoRexHost_penConnectionStatusEvent);
            QuanoRexHost.newTextEvent += new NewTextDelegate(this.QuanoRexHost_newTextEvent);
            QuanoRexHost.newBarcodeEvent += new NewTextDelegate(this.QuanoRexHost_newBarcodeEvent);
            QuanoRexHost.buttonClickEvent += new ButtonClickDelegate(this.QuanoRexHost_buttonClickEvent);
            QuanoRexHost.batteryStatusEvent += new PrisaRex.BatteryStatusDelegate(this.QuanoRexHost_batteryStatusEvent);
            QuanoRexHost.lowBatteryStatusEvent += new PrisaRex.BatteryStatusDelegate(this.QuanoRexHost_lowBatteryStatusEvent);
            QuanoRexHost.scanStartEvent += new PrisaRex.NotifyScanStartDelegate(this.QuanoRexHost_scanStartEvent);
            QuanoRexHost.scanStopEvent += new PrisaRex.NotifyScanStopDelegate(this.QuanoRexHost_scanStopEvent);
            QuanoRexHost.scanFailEvent += new PrisaRex.NotifyScanFailDelegate(this.QuanoRexHost_scanFailEvent);
            QuanoRexHost.activeButtonEvent += new ActiveButtonDelegate(this.QuanoRexHost_activeButtonEvent);
            QuanoRexHost.mousePadEvent += new MousePadDelegate(this.QuanoRexHost_mousePadEvent);

            if (quanorexHost.InitializeQuanoRexHostSDK())
            {
                // Debug logging in the host is controlled by a persisted setting, and all other
                // logging is turned off.
                if (CurAppSettings.EnableQuanoRexHostDBG)
                {
                    quanorexHost.SetLogLevel(QuanoRexHostLogLevel.DEBUG);
                }
                else
                {
                    quanorexHost.SetLogLevel(QuanoRexHostLogLevel.NONE);
                }

                // A pen already attached at start-up is treated as connected over USB.
                if (quanorexHost.IsPenConnected)
                {
                    this.myPenConnectionStatus.PenConnected = true;
                    this.myPenConnectionStatus.UsbConnected = true;
                }

                // SetVoice forwards the voice only when a stored id matches; this call pushes the
                // current voice in every case.
                SetVoice();
                SVOX.SVOXWrapper.Instance().SetLanguage(globalTtsVoice);

                // Bluetooth setup is started in the background and the 15-second timer keeps
                // retrying it while no pen is connected.
                StartInitBTThread();
                this.chkBtTimer.Start();

                return true;
            }
            else
            {
                return false;
            }
        }

        #region UpdateUIFunctions
        /// <summary>
        /// Reloads every visible label and the cached scan splash texts from the text manager's
        /// current language; called at start-up and after each language change.
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager textMan = TextManager.GetInstance();

            MyQuanoRexMenuBtn.Content = textMan.GetText("MAIN_WIN_MY_PEN_MENU_BTN");
            ProfilesMenuBtn.Content = textMan.GetText("MAIN_WIN_PROFILES_MENU_BTN");
            AddOnsMenuBtn.Content = textMan.GetText("MAIN_WIN_ADDONS_MENU_BTN");
            CPadMenuBtn.Content = textMan.GetText("MAIN_WIN_CPAD_MENU_BTN");
            UpdatedMenuBtn.Content = textMan.GetText("MAIN_WIN_UPDATES_MENU_BTN");
            UserGuideMenuBtn.Content = textMan.GetText("MAIN_WIN_USER_GUIDE_BTN");

            scanStartText = textMan.GetText("APP_INFO_SCAN_PROGRESS");
            scanFailText = textMan.GetText("APP_INFO_SCAN_FAILED");

            AboutBtn.Content = textMan.GetText("MAIN_WIN_ABOUT_BTN");
            Title = TextManager.GetInstance().GetText("TXT_APP_NAME");
        }
        #endregion

        /// <summary>
        /// Runs on a separate thread started by the init handler; it hooks the plugin text and
        /// disconnect events and starts the service, and a failure is logged and reported without
        /// stopping the application.
        /// </summary>
        void StartPluginService()
        {
            try
            {
                QuanoRexPluginService.textFromClientEvent += new TextDelegate(QuanoRexPluginService_textFromClientEvent);
                QuanoRexPluginService.clientDisconnected += new ConnectedDelegate(QuanoRexPluginService_clientDisconnected);
                PluginService.Start();
            }
            catch (Exception ex)
            {
                dbg_msg.traceException(ex);
                System.Windows.MessageBox.Show(TextManager.GetInstance().GetText("APP_SERVICE_START_FAIL"), "",
                           System.Windows.MessageBoxButton.OK,
                           MessageBoxImage.Exclamation,
                           System.Windows.MessageBoxResult.No);
            }            
        }
        /// <summary>
        /// When the disconnecting client's name equals the active profile name (a case-sensitive
        /// comparison), the default profile becomes active because that profile's add-on is gone;
        /// the result is always true.
        /// </summary>
        private bool QuanoRexPluginService_clientDisconnected(String clientName)
        {
            if (ProfileManager.Instance().ActiveProfile.Name.Equals(clientName))
            {
                ProfileManager.Instance().SetActiveProfile("default");
            }
            return true;
        }
        

        #region Debugging
        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from release builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void debug_info()
        {
            quanorexHost.SetLogLevel(QuanoRexHostLogLevel.DEBUG);
        }

        [Conditional("DEBUG")]
        public void show_debug_msg_box(String msg)
        {
            System.Windows.MessageBox.Show(msg);
        }
        #endregion  Debugging

        #region Tray Icon Functions

        /// <summary>
        /// Creates the tray icon with the icon for the current connection state and the given
        /// start-up text; it must run before RecreateContextMenuStrip, which attaches its menu to
        /// this icon.
        /// </summary>
        public void InitTrayIcon(String startupMsg)
        {
            this.trayIcon = new NotifyIcon();
            this.trayIcon.Icon = this.GetCurrentConnectedIcon();
            this.trayIcon.Visible = true;
            this.trayIcon.Text = startupMsg;
            this.trayIcon.DoubleClick += new EventHandler(this.trayIcon_DoubleClick);
            this.trayIcon.Click += new EventHandler(this.trayIcon_Click);
        }

        /// <summary>
        /// Only calls the speech wrapper's Instance() and discards the result.
        /// </summary>
        void trayIcon_Click(object sender, EventArgs e)
        {
            SVOX.SVOXWrapper.Instance();
        }

        /// <summary>
        /// Double-clicking the tray icon restores and activates the settings window.
        /// </summary>
        void trayIcon_DoubleClick(object sender, EventArgs e)
        {
            this.ShowSettingsWindow();
        }

        void ProfileManager_profileListChangeEvent(List<QuanoRexProfileSettings> availibleProfiles)
        {
            this.RecreateContextMenuStrip(availibleProfiles);
        }


        #region ContextMenuFunctions
        /// <summary>
        /// Section headers get a regular-weight font based on the default menu font.
        /// </summary>
        private ToolStripMenuItem CreateMenuHeaderItem()
        {
            ToolStripMenuItem header = new ToolStripMenuItem();
            header.Font = new System.Drawing.Font(header.Font, System.Drawing.FontStyle.Regular);

            return header;
        }

        /// <summary>
        /// Status entries get a fixed foreground colour from an HTML-style ARGB string.
        /// </summary>
        private ToolStripMenuItem CreateMenuPenStatusItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.ForeColor = ColorTranslator.FromHtml("#FF003874"); ;

            return item;
        }

        private ToolStripSeparator CreateSeparator()
        {
            ToolStripSeparator sep = new ToolStripSeparator();
            sep.ForeColor = ColorTranslator.FromHtml("#FF003874"); ;

            return sep;
        }
        #endregion

        /// <summary>
        /// Reads the connected pen's model string and discards it, then queues work on the UI
        /// thread that shows, restores, activates and refreshes the editor window when it exists;
        /// exceptions there are only logged.
        /// </summary>
        public void ShowAndBringToFront()
        {
            MainWindow.quanorexHost.GetConnectedPenModelString();
            GenDelegate d = delegate
            {
                try
                {
                    if (App.TXWindow != null)
                    {
                        App.TXWindow.Show();
                        if (App.TXWindow.WindowState == WindowState.Minimized)
                        {
                            App.TXWindow.WindowState = WindowState.Normal;
                        }
                        App.TXWindow.Activate();
                        App.TXWindow.LoadGUIControls();
                        App.TXWindow.UpdateGUI();
                    }
                }
                catch (Exception ex)
                {
                    dbg_msg.trace("Exception: " + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            };

            this.Dispatcher.BeginInvoke(d, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Rebuilds the applications submenu from scratch; the parent ends up holding the
        /// dictionary entry and the TSX editor entry.
        /// </summary>
        private void AddApplicationOptions(ToolStripMenuItem parentItem)
        {
            parentItem.DropDownItems.Clear();

            //DICTIONALRY
            menuItemDict = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_DICT_DICT"));
            menuItemDict.Name = TextManager.GetInstance().GetText("TXT_DICT_DICT");
            menuItemDict.Click += new EventHandler(dictActivate_Click);
            // DropDown_Closing keeps the submenu open after an item is clicked, so several entries
            // can be used in one visit.
            menuItemDict.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            menuItemDict.DropDownOpened += new EventHandler(menuItemDict_DropDownOpened);
            // Fills the dictionary submenu with its download and more-add-ons entries.
            AddDictDropDownItems(menuItemDict);

            parentItem.DropDownItems.Add(menuItemDict);

            //TSX EDITOR
            menuItemTsxEditor = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TSX_EDITOR"));
            menuItemDict.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);

            // A local item, separate from the menuItemOpen field, whose click brings the editor
            // window to the front through ShowAndBringToFront.
            ToolStripMenuItem menuItemOpen = new ToolStripMenuItem(TextManager.GetInstance().GetText("TRAYMENU_OPEN_TSXEditor"));
            menuItemOpen.CheckOnClick = false;
            menuItemOpen.Click += new EventHandler((object o, EventArgs e) =>
            {
                App.TheWindow.ShowAndBringToFront();
            });
            menuItemTsxEditor.DropDownItems.Add(menuItemOpen);

            parentItem.DropDownItems.Add(menuItemTsxEditor);


            //TRANSLATE
            menuItemTranslate = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TRANS_TRANS"));
            menuItemTranslate.Name = TextManager.GetInstance().GetText("TXT_TRANS_TRANS");
            menuItemTranslate.Click += new EventHandler(translateActivate_Click);
            menuItemTranslate.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            menuItemTranslate.DropDownOpened += new EventHandler(menuItemTranslate_DropDownOpened);
            AddTranslateDropDownItems(menuItemTranslate);


            //TTS
            menuItemTts = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TTS_TTS"));
            menuItemTts.Name = TextManager.GetInstance().GetText("TXT_TTS_TTS");
            menuItemTts.Click += new EventHandler(ttsActivate_Click);
            menuItemTts.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            menuItemTts.DropDownOpened += new EventHandler(menuItemTts_DropDownOpened);
            AddTtsDropDownItems(menuItemTts);


            //MAGNIFIER
            menuItemMagnifier = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_MAGN_MAGN"));
            menuItemMagnifier.Name = TextManager.GetInstance().GetText("TXT_MAGN_MAGN");
            menuItemMagnifier.Click += new EventHandler(magnifierActivate_Click);
            menuItemMagnifier.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            menuItemMagnifier.DropDownOpened += new EventHandler(menuItemMagnifier_DropDownOpened);
            AddTranslateDropDownItems(menuItemMagnifier);
        }

        /// <summary>
        /// The activation handlers for the application entries only log the click.
        /// </summary>
        private void dictActivate_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("dictActivate_Click");
        }
        private void translateActivate_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("translateActivate_Click");
        }
        private void ttsActivate_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("ttsActivate_Click");
        }
        private void magnifierActivate_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("magnifierActivate_Click");
        }

        /// <summary>
        /// Compares the installed voices with the ids already known. Each id not seen before
        /// becomes the global voice, TTS is turned on and the id is recorded; with several new
        /// voices the last one wins. Example: known {a, b}, installed {a, b, c} gives c as active
        /// voice and a result of true. The first call only seeds the list.
        /// </summary>
        private bool UpdateTTSVoices()
        {
            bool updated = false;
            var tmpVoices = SVOX.SVOXWrapper.GetInstalledVoices();

            if (voices == null)
            {
                voices = new List<string>();
                foreach (VoiceInfo voice in tmpVoices)
                {
                    voices.Add(voice.Id);
                }
            }

            foreach (VoiceInfo voice in tmpVoices)
            {
                if (!voices.Contains(voice.Id))
                {
                    dbg_msg.trace("found new tts voice, set as active voice");
                    CurAppSettings.TtsVoiceGlobal = voice.Id;
                    CurAppSettings.TtsEnabledGlobal = true;
                    SetVoice();
                    voices.Add(voice.Id);
                    updated = true;
                }
            }

            return updated;
        }

        /// <summary>
        /// Clears the submenu and adds one download entry; its click downloads and installs the
        /// add-on and then, when a URL was given, opens it in the browser. The lambda captures
        /// addOn and the URL for later clicks.
        /// </summary>
        private void AddAddOnDropDownItems(QuanoRex.Util.AddOn addOn, ToolStripMenuItem parentItem, String contentDownloadUrl)
        {
            parentItem.DropDownItems.Clear();

            //DOWNLOAD MENU ITEM
            ToolStripMenuItem menuItemDownload;
            menuItemDownload = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_DOWNLOAD_PLUGIN"));
            menuItemDownload.CheckOnClick = false;
            menuItemDownload.Name = QuanoRex.Util.TextManager.GetInstance().GetText("TXT_DOWNLOAD_PLUGIN");
            menuItemDownload.Click += new EventHandler(
                    (object o, EventArgs e) =>
                    {
                        addOn.DownloadAndInstall();
                        if (contentDownloadUrl != null)
                        {
                            OpenBrowser(contentDownloadUrl);
                        }
                    }
                );

            parentItem.DropDownItems.Add(menuItemDownload);     
        }

        /// <summary>
        /// Adds the dictionary add-on's download entry and an entry that opens the same localized
        /// download URL without installing anything.
        /// </summary>
        private void AddDictDropDownItems(ToolStripMenuItem parentItem)
        {
            QuanoRex.Util.AddOn addOn = new QuanoRex.Util.AddOn("C Dictionary"); 
            AddAddOnDropDownItems(addOn, parentItem, QuanoRex.Util.TextManager.GetInstance().GetText("URL_DICTIONARY_DOWNLOAD"));
  
            //MORE ADD ONS
            ToolStripMenuItem menuItemMoreAddOns;
            menuItemMoreAddOns = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_DICTIONARY_DOWNLOAD"));
            menuItemMoreAddOns.CheckOnClick = false;
            menuItemMoreAddOns.Click += new EventHandler(
                    (object o, EventArgs e) =>
                    {
                        OpenBrowser(QuanoRex.Util.TextManager.GetInstance().GetText("URL_DICTIONARY_DOWNLOAD"));
                    }
                );

            parentItem.DropDownItems.Add(menuItemMoreAddOns);
            
        }
        /// <summary>
        /// Rebuilds the voice submenu: a quiet entry when voices exist, one entry per installed
        /// voice, a separator and a download link. Selection is shown through a checkbox image, not
        /// the Checked property; the quiet entry is marked when no global voice is set.
        /// </summary>
        private void AddTtsDropDownItems(ToolStripMenuItem parentItem)
        {
            parentItem.DropDownItems.Clear();

            IList<VoiceInfo> voices = SVOX.SVOXWrapper.GetInstalledVoices();
            if (voices.Count > 0)
            {
                ToolStripMenuItem menuItemQuiet = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_TTS_QUIET"));
                menuItemQuiet.CheckOnClick = true;
                menuItemQuiet.Name = QuanoRex.Util.TextManager.GetInstance().GetText("TXT_TTS_QUIET");
                menuItemQuiet.Click += new EventHandler(quietItem_Click);
                menuItemQuiet.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
            
                if (this.GlobalTTSVoice == null) menuItemQuiet.Image = GetCheckedUncheckedImage(true);

                parentItem.DropDownItems.Add(menuItemQuiet);
            }

            foreach (VoiceInfo voice in voices)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(voice.getReadableName());
                menuItem.CheckOnClick = true;
                menuItem.Name = voice.getReadableName();
                menuItem.Click += new EventHandler(ttsItem_Click);
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged); 

                // A voice is marked only when it equals the current global voice.
                if (GlobalTTSVoice != null && voice.Equals(this.GlobalTTSVoice)) menuItem.Image = GetCheckedUncheckedImage(true);

                parentItem.DropDownItems.Add(menuItem);
            }

            parentItem.DropDownItems.Add(CreateSeparator());

            ToolStripMenuItem menuItemDownload = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN"));
            menuItemDownload.CheckOnClick = false;
            menuItemDownload.Name = TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN");
            menuItemDownload.Click += new EventHandler(
                    (object o, EventArgs e) =>
                    {
                        OpenBrowser(TextManager.GetInstance().GetText("URL_TTS_DOWNLOAD_VOICES"));
                    }
                );

            parentItem.DropDownItems.Add(menuItemDownload);
            // With no voices the quiet entry was never added, so index 0 is the separator;
            // removing it leaves just the download link.
            if (voices.Count == 0) parentItem.DropDownItems.RemoveAt(0);
        }
        private void AddTranslateDropDownItems(ToolStripMenuItem parentItem)
        {
            QuanoRex.Util.AddOn addOn = new QuanoRex.Util.AddOn("TRANSLATE");
            AddAddOnDropDownItems(addOn, parentItem, null);
        }
        private void AddMagnifierDropDownItems(ToolStripMenuItem parentItem)
        {
            QuanoRex.Util.AddOn addOn = new QuanoRex.Util.AddOn("MAGNIFIER");

            AddAddOnDropDownItems(addOn, parentItem, null);
        }

        /// <summary>
        /// Gives a submenu radio-button behaviour: when an item becomes checked, it alone keeps the
        /// checkbox image and every sibling is unchecked with its image cleared. Unchecking a
        /// sibling raises its own CheckedChanged, but the Checked guard stops that call at once.
        /// Unchecking the selected item itself changes nothing.
        /// </summary>
        private void SingleItemChecked_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem tsSelectedItem = (ToolStripMenuItem)sender;
            ToolStrip parentItem = ((ToolStripMenuItem)sender).GetCurrentParent();
            if (tsSelectedItem.Checked && parentItem != null)
            {

                foreach (Object menuItem in parentItem.Items)
                {
                    try
                    {
                        ToolStripMenuItem tsItem = (ToolStripMenuItem)menuItem;
                        // Separators fail the cast to ToolStripMenuItem and are skipped by the
                        // catch below.
                        if (tsItem.CheckState == CheckState.Checked && tsItem.Equals(tsSelectedItem))
                        {
                            tsItem.Image = GetCheckedUncheckedImage(true);
                            tsItem.Checked = true;
                        }
                        else
                        {
                            tsItem.Image = null;
                            tsItem.Checked = false;
                        }
                    }
                    catch (InvalidCastException)
                    {
                        //SKIP SEPARATORS        
                    }
                }
            }
        }

        private void menuItemDict_DropDownOpened(object sender, EventArgs e)
        {
            AddTtsDropDownItems(menuItemTts);
        }
        private void menuItemTranslate_DropDownOpened(object sender, EventArgs e)
        {
            AddTtsDropDownItems(menuItemTts);
        }
        /// <summary>
        /// Opening the voice submenu first looks for newly installed voices, so a voice installed
        /// while the program runs shows up at once.
        /// </summary>
        private void menuItemTts_DropDownOpened(object sender, EventArgs e)
        {
            UpdateTTSVoices();
            AddTtsDropDownItems(menuItemTts);
        }
        private void menuItemMagnifier_DropDownOpened(object sender, EventArgs e)
        {
            AddTtsDropDownItems(menuItemTts);
        }

        /// <summary>
        /// Turns speech off, stores "-1" as the voice id and clears the global voice, which is
        /// forwarded to the speech wrapper as null.
        /// </summary>
        private void quietItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mi = (ToolStripMenuItem)sender;
            CurAppSettings.TtsEnabledGlobal = false;
            CurAppSettings.TtsVoiceGlobal = "-1";
            this.GlobalTTSVoice = null;
        }

        /// <summary>
        /// Finds the voice by the readable name stored in the item's Name and makes it the global
        /// voice; TTS is switched on even when no installed voice matches.
        /// </summary>
        private void ttsItem_Click(object sender, EventArgs e)
        {
            String voiceName = ((ToolStripMenuItem)sender).Name;
            ToolStrip parentItem = ((ToolStripMenuItem)sender).GetCurrentParent();

            IList<VoiceInfo> voices = SVOX.SVOXWrapper.GetInstalledVoices();
            foreach (VoiceInfo voice in voices)
            {
                if (voice.getReadableName().Equals(voiceName))
                {
                    CurAppSettings.TtsVoiceGlobal = voice.Id;
                    this.GlobalTTSVoice = voice;
                }
            }
            CurAppSettings.TtsEnabledGlobal = true;
        }

        /// <summary>
        /// Rebuilds the application settings submenu. Profile-specific submenus (text rules,
        /// reading languages, function button, text separator, text-to-cursor) can be opened only
        /// while the default profile is active; with no active profile their Enabled state is left
        /// unchanged.
        /// </summary>
        private void CreateAppSettingsDropDownMenu(ToolStripMenuItem parentItem)
        {
            parentItem.DropDown.Items.Clear();

            //TEXT RULES
            menuItemTextRules = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TEXT_RULES"));
            menuItemTextRules.CheckOnClick = false;
            menuItemTextRules.Click += new EventHandler(textRulesItem_Click);
            menuItemTextRules.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            if (ProfileManager.Instance().ActiveProfile != null) menuItemTextRules.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");
            parentItem.DropDownItems.Add(menuItemTextRules);

            //TTS
            menuItemTts = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TTS_TTS"));
            menuItemTts.Name = TextManager.GetInstance().GetText("TXT_TTS_TTS");
            menuItemTts.Click += new EventHandler(ttsActivate_Click);
            menuItemTts.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            menuItemTts.DropDownOpened += new EventHandler(menuItemTts_DropDownOpened);
            AddTtsDropDownItems(menuItemTts);
            parentItem.DropDownItems.Add(menuItemTts);

            //ABBYY LANGUAGES
            menuItemShortLang = new ToolStripMenuItem(TextManager.GetInstance().GetText("PROFILE_LANG_SETTINGS"));
            menuItemShortLang.Name = TextManager.GetInstance().GetText("PROFILE_LANG_SETTINGS");
            menuItemShortLang.CheckOnClick = false;
            menuItemShortLang.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            AddShortAbbyyListDropDown(menuItemShortLang);
            if (ProfileManager.Instance().ActiveProfile != null)menuItemShortLang.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");

            parentItem.DropDownItems.Add(menuItemShortLang);


            //FUNCTION BUTTON
            menuItemFncBtn = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN"));
            menuItemFncBtn.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN");
            menuItemFncBtn.CheckOnClick = false;
            menuItemFncBtn.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            AddFncBtnDropDown(menuItemFncBtn);
            if (ProfileManager.Instance().ActiveProfile != null) menuItemFncBtn.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");

            parentItem.DropDownItems.Add(menuItemFncBtn);


            //TEXT SEPARATOR
            menuItemTextSeparator = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKESEP"));
            menuItemTextSeparator.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKESEP");
            menuItemTextSeparator.CheckOnClick = false;
            menuItemTextSeparator.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            AddTextSeparatorDropDown(menuItemTextSeparator);
            if (ProfileManager.Instance().ActiveProfile != null) menuItemTextSeparator.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");

            parentItem.DropDownItems.Add(menuItemTextSeparator);

            //TEXT TO CURSOR
            menuItemTextToCursor = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TEXT_TO_CURSOR"));
            menuItemTextToCursor.Name = TextManager.GetInstance().GetText("TXT_TEXT_TO_CURSOR");
            menuItemTextToCursor.CheckOnClick = false;
            menuItemTextToCursor.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            AddTextToCursorDropDown(menuItemTextToCursor);
            if (ProfileManager.Instance().ActiveProfile != null) menuItemTextToCursor.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");

            parentItem.DropDownItems.Add(menuItemTextToCursor);
            
        }

        /// <summary>
        /// Converts the checkbox icon resource to a new bitmap on every call.
        /// </summary>
        private System.Drawing.Bitmap GetCheckedUncheckedImage(bool condition)
        {
            return condition ? BelleNex.Properties.Resources.checkbox_checked.ToBitmap() : BelleNex.Properties.Resources.checkbox_unchecked.ToBitmap();
        }

        /// <summary>
        /// Relies on menuItemAppSettings having been created by the first RecreateContextMenuStrip
        /// call.
        /// </summary>
        private void AddAppSettingsItem(List<ToolStripItem> menuItems)
        {
            CreateAppSettingsDropDownMenu(menuItemAppSettings);
            menuItems.Add(menuItemAppSettings);
        }

        /// <summary>
        /// Offers the three text-entry methods as radio items; each Tag holds the enum value that
        /// ttcItem_Click stores. The method is an application-wide setting, yet the items are built
        /// only when an active profile exists.
        /// </summary>
        private void AddTextToCursorDropDown(ToolStripMenuItem parentItem)
        {
            parentItem.DropDown.Items.Clear();

            if (ProfileManager.Instance().ActiveProfile != null)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TEXT_ENTRY_OFF"));
                menuItem.Tag = TextToCursorMethod.OFF;
                menuItem.Click += new EventHandler(ttcItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (CurAppSettings.CDirect == (int)TextToCursorMethod.OFF) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);

                menuItem = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TEXT_ENTRY_STANDARD"));
                menuItem.Tag = TextToCursorMethod.STANDARD;
                menuItem.Click += new EventHandler(ttcItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (CurAppSettings.CDirect == (int)TextToCursorMethod.STANDARD) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);

                menuItem = new ToolStripMenuItem(TextManager.GetInstance().GetText("TXT_TEXT_ENTRY_CDIRECT"));
                menuItem.Tag = TextToCursorMethod.CDIRECT;
                menuItem.Click += new EventHandler(ttcItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (CurAppSettings.CDirect == (int)TextToCursorMethod.CDIRECT) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);
            }
        }


        /// <summary>
        /// Offers the four stroke separators; each item's Tag holds its own TextStrokeSeparatorMode
        /// object, which textSepItem_Click assigns to the active profile.
        /// </summary>
        private void AddTextSeparatorDropDown(ToolStripMenuItem parentItem)
        {
            parentItem.DropDown.Items.Clear();

            if (ProfileManager.Instance().ActiveProfile != null)
            {
                TextStrokeSeparatorMode separatorMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.TAB);

                ToolStripMenuItem menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_TAB"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_TAB");
                separatorMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.TAB);
                separatorMode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.TAB;
                menuItem.Tag = separatorMode;
                menuItem.Click += new EventHandler(textSepItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.TAB) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);

                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_ENTER"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_ENTER");
                separatorMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.ENTER);
                separatorMode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.ENTER;
                menuItem.Tag = separatorMode;
                menuItem.Click += new EventHandler(textSepItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.ENTER) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);


                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_SPACE"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_SPACE");
                separatorMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.SPACE);
                separatorMode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.SPACE;
                menuItem.Tag = separatorMode;
                menuItem.Click += new EventHandler(textSepItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.SPACE) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);


                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_NOTHING"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_NOTHING");
                separatorMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING);
                separatorMode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING;
                menuItem.Tag = separatorMode;
                menuItem.Click += new EventHandler(textSepItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Offers five function-button behaviours as radio items; the STRING behaviour is not
        /// offered here. Each Tag carries the FunctionButtonMode that the click handler assigns to
        /// the profile.
        /// </summary>
        private void AddFncBtnDropDown(ToolStripMenuItem parentItem)
        {
            parentItem.DropDown.Items.Clear();

            if (ProfileManager.Instance().ActiveProfile != null)
            {
                FunctionButtonMode fncBtnMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.TAB);

                ToolStripMenuItem menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_TAB"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_TAB");
                fncBtnMode.Mode = FunctionButtonMode.FunctionButtonBehavior.TAB;
                menuItem.Tag = fncBtnMode;
                menuItem.Click += new EventHandler(fncBtnItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode == FunctionButtonMode.FunctionButtonBehavior.TAB) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);

                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_ENTER"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_ENTER");
                fncBtnMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.ENTER);

                fncBtnMode.Mode = FunctionButtonMode.FunctionButtonBehavior.ENTER;
                menuItem.Tag = fncBtnMode;
                menuItem.Click += new EventHandler(fncBtnItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode == FunctionButtonMode.FunctionButtonBehavior.ENTER) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);

                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_ESCAPE"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_ESCAPE");
                fncBtnMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.ESC);
                fncBtnMode.Mode = FunctionButtonMode.FunctionButtonBehavior.ESC;
                menuItem.Tag = fncBtnMode;
                menuItem.Click += new EventHandler(fncBtnItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode == FunctionButtonMode.FunctionButtonBehavior.ESC) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);


                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_BACKSPACE"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_BACKSPACE");
                fncBtnMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.BACKSPACE);
                fncBtnMode.Mode = FunctionButtonMode.FunctionButtonBehavior.BACKSPACE;
                menuItem.Tag = fncBtnMode;
                menuItem.Click += new EventHandler(fncBtnItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode == FunctionButtonMode.FunctionButtonBehavior.BACKSPACE) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);

                menuItem = new ToolStripMenuItem(QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_NOTHING"));
                menuItem.Name = QuanoRex.Util.TextManager.GetInstance().GetText("SCANSET_FNBTN_NOTHING");
                fncBtnMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.NOTHING);
                fncBtnMode.Mode = FunctionButtonMode.FunctionButtonBehavior.NOTHING;
                menuItem.Tag = fncBtnMode;
                menuItem.Click += new EventHandler(fncBtnItem_Click);
                menuItem.CheckOnClick = true;
                menuItem.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                if (ProfileManager.Instance().ActiveProfile.ButtonMode.Mode == FunctionButtonMode.FunctionButtonBehavior.NOTHING) menuItem.Image = GetCheckedUncheckedImage(true);
                parentItem.DropDownItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Assigns the Tag object itself to the active profile, so the profile and the menu item
        /// share that instance until the menu is rebuilt.
        /// </summary>
        private void fncBtnItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem mi = (ToolStripMenuItem)sender;
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                ProfileManager.Instance().ActiveProfile.ButtonMode = (FunctionButtonMode)mi.Tag;
            }
        }

        private void textSepItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem mi = (ToolStripMenuItem)sender;
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                ProfileManager.Instance().ActiveProfile.TextSepMode = (TextStrokeSeparatorMode)mi.Tag;
            }
        }
        /// <summary>
        /// Stores the enum as an int; the settings PropertyChanged handler saves it immediately.
        /// </summary>
        private void ttcItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem mi = (ToolStripMenuItem)sender;
            CurAppSettings.CDirect = (int)((TextToCursorMethod)mi.Tag);
        }

        /// <summary>
        /// First adds every reading language of the active profile to the short list, so checked
        /// languages always appear. Then it adds one checkable item per short-list entry, labelled
        /// with the display name and checked when the profile reads that language, followed by a
        /// separator and the add/remove entry, and saves the settings. QuanoRexException is
        /// swallowed; other errors, such as a non-numeric entry failing int.Parse, are logged and
        /// leave the menu partly built.
        /// </summary>
        private void AddShortAbbyyListDropDown(ToolStripMenuItem parentItem)
        {

            try
            {
                parentItem.DropDown.Items.Clear();

                foreach (int lang in ProfileManager.Instance().ActiveProfile.AbbyyReadingLangs)
                {
                    if (!CurAppSettings.ShortLangList.Contains(lang.ToString()))
                    {
                        CurAppSettings.ShortLangList.Add(lang.ToString());
                    }
                }

                foreach (String shortLang in CurAppSettings.ShortLangList)
                {
                    int abbyyIntId = int.Parse(shortLang);
                    string displayLang = AbbyyLangManager.GetInstance().GetDisplayLang(abbyyIntId);
                    ToolStripMenuItem menuItem = new ToolStripMenuItem(displayLang);
                    menuItem.Name = displayLang;
                    menuItem.Click += new EventHandler(langItem_Click);
                    menuItem.CheckOnClick = true;
                    menuItem.CheckedChanged += new EventHandler(LangItemCheckedChanged);

                    if (ProfileManager.Instance().ActiveProfile.AbbyyReadingLangs.Contains(abbyyIntId))
                    {
                        menuItem.Image = GetCheckedUncheckedImage(true);
                        menuItem.Checked = true;
                    }
                    parentItem.DropDownItems.Add(menuItem);
                }


                // Forces the dropdown to redraw with the new items.
                parentItem.DropDown.Invalidate(true);

                parentItem.DropDownItems.Add(new ToolStripSeparator());
                string menuItemAddLangAndDialect = TextManager.GetInstance().GetText("TXT_ADD_REMOVE_LANG");
                ToolStripMenuItem menuItemAdd = new ToolStripMenuItem(menuItemAddLangAndDialect);
                menuItemAdd.Name = menuItemAddLangAndDialect;
                menuItemAdd.Click += new EventHandler(addRemItem_Click);
                parentItem.DropDownItems.Add(menuItemAdd);

                CurAppSettings.Save();

            }
            catch (QuanoRex.QuanoRexException)
            {

            }
            catch (Exception ex)
            {
                dbg_msg.traceException(ex);
            }
        }

        /// <summary>
        /// Multi-select counterpart of the single-item handler: if at least one language is still
        /// checked, every item's image is set to match its own check state; if none is checked it
        /// returns and leaves the images as they were.
        /// </summary>
        private void LangItemCheckedChanged(object sender, EventArgs e)
        {
            ToolStrip parentItem = ((ToolStripMenuItem)sender).GetCurrentParent();

            if (parentItem != null)
            {
                bool itemChecked = false;

                foreach (Object menuItem in parentItem.Items)
                { 
                    try 
                    { 
                        ToolStripMenuItem tsItem = (ToolStripMenuItem)menuItem; 
 
                        if (tsItem.CheckState == CheckState.Checked) 
                        { 
                            itemChecked = true; 
                            break;
                        } 
                    } 
                    catch (InvalidCastException) 
                    { 
                        //SKIP SEPARATORS            
                    } 
                }

                if (!itemChecked)
                {
                    return;
                }
                else
                {

                    foreach (Object menuItem in parentItem.Items)
                    {
                        try
                        {
                            ToolStripMenuItem tsItem = (ToolStripMenuItem)menuItem;

                            if (tsItem.CheckState == CheckState.Checked)
                            {
                                tsItem.Image = GetCheckedUncheckedImage(true);
                            }
                            else
                            {
                                tsItem.Image = null;
                            }
                        }
                        catch (InvalidCastException)
                        {
                            //SKIP SEPARATORS            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the text rules editor as a modal dialog.
        /// </summary>
        private void textRulesItem_Click(object sender, EventArgs e)
        {
            TextRulesControl tr = new TextRulesControl();
            tr.ShowDialog();
        }

        /// <summary>
        /// Shows every available language sorted by display name, pre-checked when it is in the
        /// short list. After the modal dialog closes, a non-empty selection replaces the short
        /// list, and languages not in the old list are appended to the default profile's reading
        /// languages. Example: short list {1, 2}, selection {2, 5}, default languages [1, 2] gives
        /// default [1, 2, 5] and short list {2, 5}. An empty selection changes nothing.
        /// </summary>
        private void addRemItem_Click(object sender, EventArgs e)
        {
            ShortLangListDialog dialog = new ShortLangListDialog();
            var allLangs = AbbyyLangManager.GetInstance().GetAllAvalibleLanguages2();

            List<String> langs = new List<String>();
            langs.AddRange(allLangs);
            langs.Sort();

            List<LangCheck> langChecks = new List<LangCheck>();
            foreach (String lang in langs)
            {
                if (lang != null)
                {
                    LangCheck langCheck = new LangCheck();
                    langCheck.Name = lang;
                    langCheck.Check = CurAppSettings.ShortLangList.Contains(AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(lang).ToString());
                    langChecks.Add(langCheck);
                }
            }
            // WPF requires Items to be empty before ItemsSource is set; otherwise the assignment
            // throws InvalidOperationException.
            dialog.availableLangList.Items.Clear();
            dialog.availableLangList.ItemsSource = langChecks;
            dialog.ShowDialog();

            List<String> selectedlangs = new List<string>();
            foreach (LangCheck langCheck in langChecks)
            {
                if (langCheck.Check)
                {
                    selectedlangs.Add(AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(langCheck.Name).ToString());
                }
            }

            if (selectedlangs.Count > 0)
            {
                List<int> tmpList = new List<int>();
                foreach (String lang in selectedlangs)
                {
                    if (!CurAppSettings.ShortLangList.Contains(lang))
                    {
                        tmpList.Add(Int32.Parse(lang));
                    }
                }

                if (tmpList.Count > 0)
                {
                    var profileSetting = ProfileManager.Instance().LoadProfile("default");
                    if (profileSetting != null)
                    {
                        // Existing languages go first, so new ones are appended after them.
                        tmpList.InsertRange(0, profileSetting.AbbyyReadingLangs);
                        profileSetting.AbbyyReadingLangs = tmpList;
                    }
                }

                CurAppSettings.ShortLangList.Clear();
                CurAppSettings.ShortLangList.AddRange(selectedlangs.ToArray());
                CurAppSettings.Save();
                AddShortAbbyyListDropDown(menuItemShortLang);
            }
        }

        /// <summary>
        /// Collects the ids of all checked language items, looked up by display name, skipping any
        /// lookup that returns -1. The profile is updated only when at least one language stays
        /// checked, so unchecking the last one leaves the profile's list unchanged.
        /// </summary>
        private void langItem_Click(object sender, EventArgs e)
        {

            ToolStrip parentItem = ((ToolStripMenuItem)sender).GetCurrentParent();
            List<int> curLang = new List<int>();


            foreach (Object menuItem in parentItem.Items)
            {
                try
                {
                    ToolStripMenuItem tsItem = (ToolStripMenuItem)menuItem;

                    if (tsItem.CheckState == CheckState.Checked)
                    {
                        int abbyyInt = AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(tsItem.Name);
                        if (abbyyInt != -1)
                        {
                            curLang.Add(abbyyInt);
                        }
                    }
                }
                catch (InvalidCastException)
                {
                    //SKIP SEPARATORS        
                }
            }
            if (curLang.Count > 0)
            {
                ProfileManager.Instance().ActiveProfile.AbbyyReadingLangs = curLang;
            }
        }

        /// <summary>
        /// Cancels closing only when the reason is an item click; clicking outside or pressing
        /// Escape still closes the dropdown.
        /// </summary>
        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                e.Cancel = true;
            }
        }
        #region Specific Additional function

        /// <summary>
        /// Activates the default profile unless it is already active and marks the clicked item
        /// with the checkbox image.
        /// </summary>
        private void defaultSettings_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("defaultSettings_Click");
            ToolStripMenuItem mi = (ToolStripMenuItem)sender;

            if (!ProfileManager.Instance().ActiveProfile.Name.Equals("default"))
            {
                ProfileManager.Instance().SetActiveProfile("default");
            }
            mi.Checked = true;
            mi.Image = GetCheckedUncheckedImage(true);
        }

        /// <summary>
        /// Does nothing while no profile is active. Otherwise, synchronously on the UI thread, the
        /// first call creates the strip and its fixed items and attaches them to the tray icon, and
        /// every call refreshes their texts and rebuilds the item list in this order: status,
        /// Bluetooth, USB, battery, separator, applications, settings, separator, profiles,
        /// separator, exit. It finishes by refreshing the tooltips.
        /// </summary>
        private void RecreateContextMenuStrip(List<QuanoRexProfileSettings> availibleProfiles)
        {
            dbg_msg.trace("RecreateContextMenuStrip");
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                GenDelegate d = delegate
                {
                    TextManager textManager = TextManager.GetInstance();

                    if (contextMenuStrip == null)
                    {
                        contextMenuStrip = new ContextMenuStrip();
                        contextMenuStrip.SuspendLayout();
                        contextMenuStrip.Name = "notifyIconContextMenu";

                        contextMenuStrip.Closing += new ToolStripDropDownClosingEventHandler(contextMenuStrip_Closing);
                        trayIcon.ContextMenuStrip = contextMenuStrip;

                        menuItemOpen = new ToolStripMenuItem();
                        menuItemOpen.Click += new EventHandler(menuItemOpen_Click);

                        menuItemExit = new ToolStripMenuItem();
                        menuItemExit.Click += new EventHandler(menuItemExit_Click);

                        menuItemStatusHead = CreateMenuHeaderItem();
                        menuItemAppSettings = CreateMenuHeaderItem();
                        menuItemAppsHead = CreateMenuHeaderItem();
                        menuItemStatusBt = CreateMenuPenStatusItem();
                        menuItemStatusUsb = CreateMenuPenStatusItem();
                        menuItemStatusBattery = CreateMenuPenStatusItem();

                        separator1 = CreateSeparator();
                        separator2 = CreateSeparator();
                        separator2 = CreateSeparator();
                        separator3 = CreateSeparator();
                        separator4 = CreateSeparator();
                        separator5 = CreateSeparator();
                        separator6 = CreateSeparator();
                    }

                    menuItemOpen.Text = textManager.GetText("TRAYMENU_OPEN_TSXEditor");
                    menuItemExit.Text = textManager.GetText("TRAYMENU_EXIT");
                    menuItemStatusHead.Text = textManager.GetText("TRAYMENU_STATUS");
                    menuItemStatusBt.Text = textManager.GetText("TRAYMENU_BT_STATUS");
                    menuItemStatusUsb.Text = textManager.GetText("TRAYMENU_USB_STATUS");
                    menuItemStatusBattery.Text = textManager.GetText("TRAYMENU_BAT_STATUS");

                    menuItemAppSettings.Text = textManager.GetText("TRAYMENU_APP_SETTINGS");
                    menuItemAppsHead.Text = TextManager.GetInstance().GetText("TXT_APPS_MENU");


                    List<ToolStripItem> menuItems = new List<ToolStripItem>();
                    menuItems.Add(menuItemStatusHead);
                    // Bluetooth capability is queried fresh from the host on each rebuild while a
                    // pen is connected.
                    if (this.MyPenConnectionStatus.PenConnected)
                    {
                        ConnectedPenHasBT = quanorexHost.GetConnectedPenHasBT();
                        menuItems.Add(this.menuItemStatusBt);
                        // The Bluetooth line is added only for a connected pen and shown only when
                        // that pen has Bluetooth; the battery line below follows the same rule.
                        menuItems[menuItems.Count - 1].Visible = (ConnectedPenHasBT);
                    }
                    menuItems.Add(this.menuItemStatusUsb);
                    if (this.MyPenConnectionStatus.PenConnected)
                    {
                        menuItems.Add(this.menuItemStatusBattery);
                        menuItems[menuItems.Count - 1].Visible = ConnectedPenHasBT;
                    }

                    menuItems.Add(this.separator3);

                    menuItems.Add(this.menuItemAppsHead);
                    this.AddApplicationOptions(this.menuItemAppsHead);

                    this.AddAppSettingsItem(menuItems);
                    menuItems.Add(this.separator6);


                    // Profile entries appear only when more than one profile exists; the default
                    // profile never gets its own entry. Example: [default, A] gives one entry, A;
                    // [default] alone gives none.
                    if (availibleProfiles != null && availibleProfiles.Count > 1)
                    {
                        foreach (QuanoRexProfileSettings profileSettings in availibleProfiles)
                        {
                            String profileName = profileSettings.Name;

                            if (!"default".Equals(profileSettings.Name))
                            {
                                ToolStripMenuItem menuItem = new ToolStripMenuItem(profileName);
                                menuItem.Name = profileSettings.Name;

                                menuItem.Click += new EventHandler(menuItemProfile_Click);

                                ToolStripMenuItem menuItemSubMenu = new ToolStripMenuItem(TextManager.GetInstance().GetText("TARYMENU_SETTINGS"));
                                menuItemSubMenu.Click += new EventHandler(menuItemSettings_Click);
                                menuItem.DropDownItems.Add(menuItemSubMenu);

                                menuItems.Add(menuItem);
                                // Compares object references, so only the very instance held as
                                // the active profile gets the checked image, not another object
                                // with the same name.
                                menuItem.Image = GetCheckedUncheckedImage((object)profileSettings == (object)ProfileManager.Instance().ActiveProfile);
                            }
                        }
                        menuItems.Add(this.separator5);
                    }
                    menuItems.Add(this.menuItemExit);

                    // The old items are removed before the new list is added; ResumeLayout pairs
                    // with the SuspendLayout done when the strip was first created.
                    contextMenuStrip.Items.Clear();

                    contextMenuStrip.Items.AddRange(menuItems.ToArray());

                    contextMenuStrip.ResumeLayout();

                    this.UpdateToolTipText();
                };
                Dispatcher.Invoke(d, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Keeps the tray menu open after an item click so several settings can be changed in one
        /// visit.
        /// </summary>
        private void contextMenuStrip_Closing(Object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The profile's settings sub-entry; its OwnerItem is the profile entry, whose Name is the
        /// profile name, so the profile manager opens on that profile's tab.
        /// </summary>
        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
                String profilePageName = tsmi.OwnerItem.Name;
                SetVisibilityCollapsed();
                this.ProfileManagerCtrl.Visibility = System.Windows.Visibility.Visible;
                this.ProfileManagerCtrl.ShowProfileTab(profilePageName);
                this.ShowSettingsWindow();
            }
        }

        /// <summary>
        /// The default profile is recognised by Name; other profiles are activated by their Text,
        /// which equals the profile name. Switching happens only when a different profile is
        /// chosen, after which its add-on is launched if needed.
        /// </summary>
        private void menuItemProfile_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;

            if ("default".Equals(tsmi.Name))
            {
                ProfileManager.Instance().SetActiveProfile("default");
            }
            else
            {
                if (!ProfileManager.Instance().ActiveProfile.Name.Equals(tsmi.Text))
                {
                    ProfileManager.Instance().SetActiveProfile(tsmi.Text);
                    startAddOnIfNotStarted();
                }
            }
        }

        /// <summary>
        /// Clears Checked on every top-level menu item and sets it on the first item whose Text and
        /// Name both equal the profile's name, or, for the default profile, on the item named
        /// "default" whose text is the localized default label.
        /// </summary>
        private void selectMenuItemProfile(QuanoRexProfileSettings profileSettings)
        {
            dbg_msg.trace("DEBUG SelectMenuItemProfile");
            bool found = false;

            if (contextMenuStrip != null)
            {
                foreach (ToolStripItem item in contextMenuStrip.Items)
                {
                    if (item is ToolStripMenuItem)
                    {
                        ToolStripMenuItem tsMenuItem = (ToolStripMenuItem)item;
                        tsMenuItem.Checked = false;
                        String defaultString = TextManager.GetInstance().GetText("PROFILE_DEFAULT");

                        if (found == false)
                        {
                            if (tsMenuItem.Text.Equals(profileSettings.Name) && tsMenuItem.Name.Equals(profileSettings.Name))
                            {
                                tsMenuItem.Checked = true;
                                found = true;
                            }
                            else if (tsMenuItem.Text.Equals(defaultString) && tsMenuItem.Name.Equals("default") && profileSettings.Name.Equals("default"))
                            {
                                tsMenuItem.Checked = true;
                                found = true;
                            }
                        }
                    }
                }
            }
        }

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Profiles are not saved again on this path; SaveAndUnInit(false) still saves the
        /// application settings before shutdown.
        /// </summary>
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            App.TheWindow.SaveAndUnInit(false);
            dbg_msg.trace("Shutdown()");
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// Disposing the NotifyIcon removes it from the notification area.
        /// </summary>
        public void UninitTrayIcon()
        {
            if (this.trayIcon != null)
            {
                this.trayIcon.Dispose();
            }
        }

        #endregion
        private void SetPrisaRexHostSettings()
        {
            PrisaRex.PrisaRexWrapper.SetPrisaRexHostSettings();
        }
        /// <summary>
        /// Rebuilds the menu from the current profiles and refreshes the icon unless the
        /// application is shutting down.
        /// </summary>
        private void UpdateTrayIcon()
        {
            this.RecreateContextMenuStrip(ProfileManager.Instance().GetProfiles());

            if (!this.CloseForReal)
            {
                this.trayIcon.Icon = this.GetCurrentConnectedIcon();
            }
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {
            dbg_msg.trace("Current_Exit");
        }

        /// <summary>
        /// Shorthand that also saves the profiles.
        /// </summary>
        internal void SaveAndUnInit()
        {
            this.SaveAndUnInit(true);
        }

        /// <summary>
        /// Removes the tray icon, stops the Bluetooth retry timer and hides the window, then sets
        /// CloseForReal so later close requests go through and host events are ignored. It signals
        /// the Bluetooth thread to stop and waits for it, then saves and shuts down the plugin
        /// service, the host and speech. WaitOne returns after its timeout even if the thread is
        /// still running, so the host can be uninitialized with Bluetooth setup still in progress.
        /// </summary>
        internal void SaveAndUnInit(Boolean saveProfiles)
        {
            string penmodel = "";
            // The model is read before anything is torn down because it decides how long to wait
            // for the Bluetooth thread.
            penmodel = MainWindow.quanorexHost.GetConnectedPenModelString();
            string SSbleuModel = "C-Pen TS1";

            dbg_msg.trace("SaveAndUnInit");
            try
            {

                this.UninitTrayIcon();
                if (this.chkBtTimer != null) this.chkBtTimer.Stop();

                Hide();
                this.CloseForReal = true;

                stopBTInitThread = true;
                dbg_msg.trace("btInitThreadStop Wait...");
                // One specific model string gets a 500 ms wait; every other model, or no pen, gets
                // up to 10 seconds.
                if (penmodel.Equals(SSbleuModel))
                {
                    btInitThreadStop.WaitOne(500);
                }
                else
                {
                    btInitThreadStop.WaitOne(10000);
                }

                if (saveProfiles)
                {
                    ProfileManager.Instance().SaveProfiles();
                }

                CurAppSettings.Save();
                this.PluginService.Stop();
                this.UninitQuanoRexHost();
                SVOX.SVOXWrapper.Instance().Uninit();
                dbg_msg.trace("QuanoRexHost uninit done");
            }
            catch (Exception ex)
            {
                // Exceptions during shutdown go to a fresh handler instead of propagating to the
                // caller.
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
            }
        }

        /// <summary>
        /// Full shutdown path: saves profiles and settings, uninitializes everything and ends the
        /// application with exit code 0.
        /// </summary>
        private void trayWindow_exitButtonClicked()
        {
            this.SaveAndUnInit();
            dbg_msg.trace("before Application.Current.Shutdown(0)");
            System.Windows.Application.Current.Shutdown(0);
            dbg_msg.trace("efter Application.Current.Shutdown(0)");
        }

        /// <summary>
        /// Shuts down the host SDK; called last in SaveAndUnInit, after the plugin service has
        /// stopped.
        /// </summary>
        private void UninitQuanoRexHost()
        {
            quanorexHost.UnInitializeQuanoRexHostSDK();
            dbg_msg.trace("UnInitializeQuanoRexHostSDK Dispatcher init done");
        }

        /// <summary>
        /// Chooses the Bluetooth, USB and battery strings from the connection state, pushes them
        /// into the status menu items, and joins the non-empty ones with newlines into the tray
        /// tooltip. Example: Bluetooth "B", USB "U", battery "Bat 80%" gives "B\r\nU\r\nBat 80%".
        /// With a Bluetooth pen and an empty BatteryStatus, the previous battery text is kept.
        /// </summary>
        private void UpdateToolTipText()
        {
            TextManager texMan = TextManager.GetInstance();
            if (this.myPenConnectionStatus.PenConnected)
            {
                dbg_msg.trace("UpdateToolTipText: pen connected");
                if (this.ConnectedPenHasBT)
                {
                    if (myPenConnectionStatus.BtConnected)
                    {
                        this.BtStatusToolTip = texMan.GetText("APP_BT_CONNECTED");
                    }
                    else
                    {
                        this.BtStatusToolTip = texMan.GetText("APP_BT_NOT_CONNECTED");
                    }

                    if (myPenConnectionStatus.UsbConnected)
                    {
                        this.UsbStatusToolTip = texMan.GetText("APP_USB_CONNECTED");
                    }
                    else
                    {
                        this.UsbStatusToolTip = texMan.GetText("APP_USB_NOT_CONNECTED");
                    }

                    // The "-----" placeholder is non-empty, so it is also shown after the battery
                    // label.
                    if (this.BatteryStatus.Length > 0)
                    {
                        dbg_msg.trace(string.Format("Bat {0}", this.BatteryStatus));
                        this.BatStatusToolTip = string.Format("{0} {1}", texMan.GetText("APP_BATTERY_STATUS"), this.BatteryStatus);
                    }
                }
                else
                {
                    this.BtStatusToolTip = "";
                    this.BatStatusToolTip = "";
                    this.UsbStatusToolTip = texMan.GetText("APP_PEN_CONNECTED");
                }
            }
            else
            {
                dbg_msg.trace("UpdateToolTipText: pen NOT connected");
                this.BtStatusToolTip = "";
                this.BatStatusToolTip = "";
                this.UsbStatusToolTip = texMan.GetText("APP_NO_PEN_CONNECTED");
            }
            SetMenuBtStatus(this.BtStatusToolTip);
            SetMenuUsbStatus(this.UsbStatusToolTip);
            SetMenuBatteryStatus(this.BatStatusToolTip);

            this.TrayIconToolTipText = "";
            if (this.BtStatusToolTip.Length > 0)
            {
                this.TrayIconToolTipText = this.BtStatusToolTip + Environment.NewLine;
            }
            this.TrayIconToolTipText = this.TrayIconToolTipText + this.UsbStatusToolTip;
            if (this.BatStatusToolTip.Length > 0)
            {
                this.TrayIconToolTipText = this.TrayIconToolTipText + Environment.NewLine + this.BatStatusToolTip;
            }

            if (trayIcon != null)
            {
                // NotifyIcon.Text rejects strings longer than 63 characters, so longer tooltips
                // are cut to their first 63.
                if (TrayIconToolTipText.Length > 63)
                {
                    trayIcon.Text = TrayIconToolTipText.Substring(0, 63);
                }
                else
                {
                    trayIcon.Text = TrayIconToolTipText;
                }
            }
        }

        /// <summary>
        /// Shows a five-second warning balloon such as "&lt;low battery title&gt;" / "&lt;battery
        /// label&gt; 12%"; no-op before the tray icon exists.
        /// </summary>
        private void NotifyLowBattery(uint remainingCapacity)
        {
            if (trayIcon != null)
            {
                TextManager texMan = TextManager.GetInstance();
                trayIcon.ShowBalloonTip(5000, texMan.GetText("TXT_LOW_BATTERY"), string.Format("{0} {1}%", texMan.GetText("APP_BATTERY_STATUS"), remainingCapacity), ToolTipIcon.Warning);
            }
        }

        #region Button Event Handlers

        private void PenSettingsMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ShowPenSettingsCtrl();
        }

        private void ProfilesMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ShowProfilesSettingsCtrl();
        }

        /// <summary>
        /// The add-on list is refreshed before the panel becomes visible, so it reflects the
        /// currently installed add-ons.
        /// </summary>
        private void AddonsMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            this.AddOnsCtrl.RefreshAddOnList();
            this.ShowAddOnsCtrl();
        }

        private void CPadMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ShowCPadCtrl();
        }

        /// <summary>
        /// Queued on the UI thread with a wait cursor. The running assembly version is compared
        /// with the server's using System.Version, which compares each number field in turn, so
        /// 1.10 counts as newer than 1.9. If the server's is newer and the user agrees, the starter
        /// program is launched with the download arguments and the application shuts down. The
        /// flags choose whether a "no update" splash and failure messages are shown; an unparsable
        /// version throws and is handled as a failed check.
        /// </summary>
        private void CheckForNewPrisaRexVersion(Boolean inShowSplash, Boolean inShowFailInfo)
        {
            GenDelegate d = delegate
            {
                Cursor currentCursor = this.Cursor;
                try
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;


                    QuanoRex.Util.QuanoRexWebComm webComm = new QuanoRex.Util.QuanoRexWebComm(null);

                    QuanoRex.Util.ApplicationInfoObject objApp = webComm.GetTalteNixApplicationInfoById("PrisaRexMSI");

                    String testPrisaRexVersion = Convert.ToString(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
                    if (objApp != null)
                    {
                        string currentPrisaRexVersion = objApp.Version;

                        // A negative CompareTo means the installed version is older than the
                        // server's.
                        if (new System.Version(testPrisaRexVersion).CompareTo(new System.Version(currentPrisaRexVersion)) < 0)
                        {
                            TextManager texMan = TextManager.GetInstance();
                            String newVersionExistsInstallQuestion = texMan.GetText("APP_NEW_VERSION_EXISTS_INSTALL_QUESTION");
                            String newVersionExistsInstallCaption = texMan.GetText("APP_NEW_VERSION_EXISTS_INSTALL_CAPTION");
                            MessageBoxResult result = System.Windows.MessageBox.Show(newVersionExistsInstallQuestion,
                                                                                     newVersionExistsInstallCaption, 
                                                                                     System.Windows.MessageBoxButton.YesNo, 
                                                                                     MessageBoxImage.Question, 
                                                                                     System.Windows.MessageBoxResult.No);
                            if (System.Windows.MessageBoxResult.Yes == result)
                            {
                                Process process = new Process();
                                process.StartInfo.FileName = MainWindow.GetExecutingApplicationFolder() + "\\JalriNixStarter.exe";
                                // The server's Extra1 field, when present, replaces the default
                                // installer arguments after the download URL.
                                if (objApp.Extra1 != null && objApp.Extra1.Length > 0)
                                {
                                    process.StartInfo.Arguments = "/di:" + objApp.DownloadURL + " " + objApp.Extra1;
                                }
                                else
                                {
                                    process.StartInfo.Arguments = "/di:" + objApp.DownloadURL + " /siaq \"/n:" + objApp.ApplicationName + "\"";
                                }
                                process.Start();
                                //Shutdown and install new version
                                App.TheWindow.SaveAndUnInit();
                                dbg_msg.trace("Shutdown()");
                                System.Windows.Application.Current.Shutdown();
                            }
                        }
                        else //No new version
                        {
                            if (inShowSplash)
                            {
                                SplashWindow sw = new SplashWindow();
                                sw.Owner = this;
                                sw.SetStartupLocation(System.Windows.WindowStartupLocation.CenterOwner);
                                sw.Message = TextManager.GetInstance().GetText("APP_NO_NEW_VERSION");
                                sw.ShowSplash(false, 3000);
                            }
                        }
                    }
                    else // objApp == null
                    {
                        if (inShowFailInfo)
                        {
                            String text = QuanoRex.Util.TextManager.GetInstance().GetText("APP_VERSION_CHECK_FAIL");
                            System.Windows.MessageBox.Show(text, "", System.Windows.MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation,
                                    System.Windows.MessageBoxResult.No);
                        }
                    }
                }
                catch (Exception) // Check fail
                {
                    if (inShowFailInfo)
                    {
                        String text = QuanoRex.Util.TextManager.GetInstance().GetText("APP_VERSION_CHECK_FAIL");
                        System.Windows.MessageBox.Show(text, "", System.Windows.MessageBoxButton.OK,
                                MessageBoxImage.Exclamation,
                                System.Windows.MessageBoxResult.No);
                    }
                }
                finally
                {
                    // The cursor is restored on every path, including failures and the shutdown
                    // branch.
                    this.Cursor = currentCursor;
                }
            };
            this.Dispatcher.BeginInvoke(d, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Same flow as the application check, but for pen firmware, and it always reports the
        /// outcome. The pen version from GetPenVersion ("-----" on error) and the server's version
        /// are compared with String.CompareTo, a culture-aware text comparison; a negative result
        /// means the pen's string sorts before the server's. Accepting opens the vendor's upgrade
        /// page and shuts the application down.
        /// </summary>
        private void CheckForNewQuanoRexFirmwareVersion()
        {
            GenDelegate d = delegate
            {
                Cursor currentCursor = this.Cursor;
                try
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;

                    QuanoRex.Util.QuanoRexWebComm webComm = new QuanoRex.Util.QuanoRexWebComm(null);

                    QuanoRex.Util.ApplicationInfoObject objApp = webComm.GetTalteNixApplicationInfoById("QuanoRexFirmware");

                    String testQuanoRexFirmwareVersion = GetPenVersion();
                    if (objApp != null)
                    {
                        String currentQuanoRexFirmwareVersion = objApp.Version;

                        if (testQuanoRexFirmwareVersion.CompareTo(currentQuanoRexFirmwareVersion) < 0)
                        {
                            TextManager texMan = TextManager.GetInstance();
                            String newVersionExistsInstallQuestion = texMan.GetText("APP_NEW_FW_VERSION_EXISTS_INSTALL_QUESTION");
                            String newVersionExistsInstallCaption = texMan.GetText("APP_NEW_FW_VERSION_EXISTS_INSTALL_CAPTION");
                            MessageBoxResult result = System.Windows.MessageBox.Show(newVersionExistsInstallQuestion,
                                                                            newVersionExistsInstallCaption,
                                                                            System.Windows.MessageBoxButton.YesNo,
                                                                            MessageBoxImage.Question,
                                                                            System.Windows.MessageBoxResult.No);
                            if (System.Windows.MessageBoxResult.Yes == result)
                            {
                                this.OpenWebpage("http://www.pen-vendor.example/upgradefw.html");
                                App.TheWindow.SaveAndUnInit();
                                dbg_msg.trace("Shutdown()");
                                System.Windows.Application.Current.Shutdown();
                            }
                        }
                        else //No new version
                        {
                            SplashWindow sw = new SplashWindow();
                            sw.Owner = this;
                            sw.SetStartupLocation(System.Windows.WindowStartupLocation.CenterOwner);
                            sw.Message = TextManager.GetInstance().GetText("APP_NO_NEW_FW_VERSION");
                            sw.ShowSplash(false, 3000);
                        }
                    }
                    else // objApp == null
                    {

                        String text = QuanoRex.Util.TextManager.GetInstance().GetText("APP_FW_VERSION_CHECK_FAIL");
                        System.Windows.MessageBox.Show(text, "", System.Windows.MessageBoxButton.OK,
                                MessageBoxImage.Exclamation,
                                System.Windows.MessageBoxResult.No);
                    }
                }
                catch (Exception) // Check fail
                {
                    String text = QuanoRex.Util.TextManager.GetInstance().GetText("APP_FW_VERSION_CHECK_FAIL");
                    System.Windows.MessageBox.Show(text, "", System.Windows.MessageBoxButton.OK,
                            MessageBoxImage.Exclamation,
                            System.Windows.MessageBoxResult.No);
                }
                finally
                {
                    this.Cursor = currentCursor;
                }
            };
            this.Dispatcher.BeginInvoke(d, DispatcherPriority.Normal);
        }

        /// <summary>
        /// UseShellExecute hands the URL to the shell so the system's default handler opens it.
        /// </summary>
        private void OpenWebpage(String url)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = url;
            proc.StartInfo.CreateNoWindow = false;
            proc.StartInfo.UseShellExecute = true;
            proc.Start();
        }

        /// <summary>
        /// A manual check shows both the "up to date" splash and any failure message.
        /// </summary>
        private void UpdatedMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckForNewPrisaRexVersion(true, true);
        }

        /// <summary>
        /// Each language button stores its language and applies it to the text manager, then calls
        /// NotifyLangChange, which may override the choice.
        /// </summary>
        private void LangEngBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.en;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();

        }

        private void LangSveBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.sv;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        private void LangFrBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.fr;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        private void LangItBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.it;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        private void LangEsBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.es;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        private void LangDeBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.de;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        private void LangKoBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.ko;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        private void LangRuBtn_Click(object sender, RoutedEventArgs e)
        {
            CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.ru;
            QuanoRex.Util.TextManager.GetInstance().SetLanguage((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);
            this.NotifyLangChange();
        }

        /// <summary>
        /// Only English and Swedish are kept; any other choice is reset to English. Example: the
        /// French button stores fr, and this method switches it back to en. It then raises the
        /// language event, reinitializes the reading-language manager with the final language and
        /// refreshes the window texts and the tray menu.
        /// </summary>
        private void NotifyLangChange()
        {
            if (CurAppSettings.ApplicationLanguage != (int)QuanoRex.Util.Constants.TextLanguage.en && CurAppSettings.ApplicationLanguage != (int)QuanoRex.Util.Constants.TextLanguage.sv)
            {
                CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.en;
                QuanoRex.Util.TextManager.GetInstance().SetLanguage(QuanoRex.Util.Constants.TextLanguage.en);
            }
            // The static event is checked for null because raising an event with no subscribers
            // would throw.
            if (MainWindow.applicationLanguageChangeEvent != null)
            {
                MainWindow.applicationLanguageChangeEvent();
            }
            QuanoRex.Util.AbbyyLangManager.Initialize((QuanoRex.Util.Constants.TextLanguage)CurAppSettings.ApplicationLanguage);

            this.UpdateUITexts();
            this.UpdateTrayIcon();
        }
        #endregion

        #region Visibility Functions
        /// <summary>
        /// Each Show method follows the same pattern: collapse every panel, then make its own panel
        /// visible.
        /// </summary>
        private void ShowCPadCtrl()
        {
            SetVisibilityCollapsed();
            this.CPadCtrl.Visibility = System.Windows.Visibility.Visible;
        }
        private void ShowAddOnsCtrl()
        {
            SetVisibilityCollapsed();
            this.AddOnsCtrl.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Opens the profile panel on the tab of the active profile.
        /// </summary>
        private void ShowProfilesSettingsCtrl()
        {
            SetVisibilityCollapsed();
            this.ProfileManagerCtrl.Visibility = System.Windows.Visibility.Visible;
            this.ProfileManagerCtrl.ShowActiveProfileTab();
        }

        /// <summary>
        /// Opening the support form turns support logging on (persisted through the settings save
        /// handler) and clears any earlier input and result text.
        /// </summary>
        private void ShowSupportEmail()
        {
            SetVisibilityCollapsed();
            this.SupportEmail.Visibility = System.Windows.Visibility.Visible;
            CurAppSettings.EnableSupportLog = true;
            this.SupportEmail.supportLogOn();
            this.SupportEmail.clearFields();
            this.SupportEmail.textResult.Text = "";
            this.SupportEmail.textResult.Refresh();

        }

        /// <summary>
        /// Logging details are shown when the right-Ctrl sequence was entered recently or logging
        /// is enabled in the settings.
        /// </summary>
        private void ShowPenSettingsCtrl()
        {
            if (this.secretLogKeyPressed || CurAppSettings.EnableLogging)
                this.PenSettingsCtrl.ShowLoggingInfo = true;
            else
                this.PenSettingsCtrl.ShowLoggingInfo = false;

            SetVisibilityCollapsed();
            this.PenSettingsCtrl.UpdateAutostartCheckBox();
            this.PenSettingsCtrl.Visibility = System.Windows.Visibility.Visible;
        }

        private void ShowUpdatesCtrl()
        {
            SetVisibilityCollapsed();
        }

        public void ShowBluetoothPairWizard()
        {
            SetVisibilityCollapsed();
        }

        public void ShowAboutCPadCtrl()
        {
            SetVisibilityCollapsed();
            this.AboutCtrl.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Show the settings window, restore it if minimized and bring it to the front
        /// </summary>
        public void ShowSettingsWindow()
        {
            this.Show();
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            this.Activate();
        }

        /// <summary>
        /// Hides all six panels; while support logging is on, the support control also refreshes
        /// its log status each time the panels are switched.
        /// </summary>
        private void SetVisibilityCollapsed()
        {
            this.PenSettingsCtrl.Visibility = System.Windows.Visibility.Collapsed;
            this.ProfileManagerCtrl.Visibility = System.Windows.Visibility.Collapsed;
            this.AddOnsCtrl.Visibility = System.Windows.Visibility.Collapsed;
            this.CPadCtrl.Visibility = System.Windows.Visibility.Collapsed;
            this.AboutCtrl.Visibility = System.Windows.Visibility.Collapsed;
            this.SupportEmail.Visibility = System.Windows.Visibility.Collapsed;
            
            if (CurAppSettings.EnableSupportLog.Equals(true))
            {
                this.SupportEmail.supportLogStatus();
            }
        }
        /// <summary>
        /// Minimizing hides the window so it lives only in the tray; the other states need no
        /// handling.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    break;
                case WindowState.Minimized:
                    this.Hide();
                    break;
                case WindowState.Maximized:
                    break;
                default:
                    break;
            }
        }
        #endregion Visibility Functions



        /// <summary>
        /// Exposes the generated settings singleton; a ConfigurationErrorsException from loading
        /// the settings file reaches the caller.
        /// </summary>
        public static BelleNex.Properties.Settings CurAppSettings
        {
            get
            {
                BelleNex.Properties.Settings settings = null;
                try
                {
                    //try loading the settings file
                    settings = global::BelleNex.Properties.Settings.Default;
                }
                catch (System.Configuration.ConfigurationErrorsException ex)
                {
                    throw ex;
                }

                return settings;
            }
        }

        /// <summary>
        /// When the stored language is 1 it is replaced from the current input language's
        /// two-letter code. Example: an input language of de-DE yields "de" and German; an
        /// unmatched code such as "ko" yields English.
        /// </summary>
        private void ReadAppSettings()
        {
            if (MainWindow.CurAppSettings != null && CurAppSettings.ApplicationLanguage == 1)//Default
            {
                CultureInfo languageID = InputLanguageManager.Current.CurrentInputLanguage;
                switch (languageID.TwoLetterISOLanguageName)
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
                    case "ru":
                        CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.ru;
                        break;
                    default:
                        CurAppSettings.ApplicationLanguage = (int)QuanoRex.Util.Constants.TextLanguage.en;
                        break;
                }
            }
        }

        /// <summary>
        /// Ignored while shutting down; a change of PenConnected is forwarded to the plugin
        /// service, and any property change rebuilds the tray icon and menu.
        /// </summary>
        void MyPenConnectionStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            dbg_msg.trace("MyPenConnectionStatus_PropertyChanged");
            if (!CloseForReal)
            {
                if (e.PropertyName.Equals("PenConnected"))
                {
                    this.PluginService.PenConnect(this.myPenConnectionStatus.PenConnected);
                }
                this.UpdateTrayIcon();
            }
        }

        /// <summary>
        /// Serialized by PenStatuslocker. Each field is copied only when it differs, so change
        /// notifications fire for real changes only. A newly connected pen receives the host
        /// settings; a lost Bluetooth link restarts Bluetooth setup and refreshes the pen settings
        /// texts on the UI thread. Finally the pen's Bluetooth capability is re-read, and a pen
        /// without it gets the battery placeholder.
        /// </summary>
        private void QuanoRexHost_penConnectionStatusEvent(PenConnectionStatus penStatus)
        {
            lock (PenStatuslocker)
            {
                dbg_msg.trace("App: QuanoRexHost_penConnectionStatusEvent");

                if (!this.CloseForReal)
                {
                    if (this.myPenConnectionStatus.PenConnected != penStatus.PenConnected)
                    {
                        this.myPenConnectionStatus.PenConnected = penStatus.PenConnected;
                        if (this.myPenConnectionStatus.PenConnected == true)
                        {
                            // Settings are pushed to the host each time a pen becomes connected.
                            this.SetPrisaRexHostSettings();
                        }
                    }

                    if (this.myPenConnectionStatus.BtConnected != penStatus.BtConnected)
                    {

                        this.myPenConnectionStatus.BtConnected = penStatus.BtConnected;

                        if (!this.CloseForReal)
                        {
                            //Try to reconnect to the device if it has BT
                            if (!this.myPenConnectionStatus.BtConnected && !this.CloseForReal)
                            {
                                this.ReInitBT();
                                // Dispatcher.Invoke blocks this host callback until the UI thread
                                // has refreshed the pen settings control.
                                this.Dispatcher.Invoke((delNoParam)delegate { this.PenSettingsCtrl.UpdateUITexts(); });
                            }
                        }
                    }
                    if (this.myPenConnectionStatus.UsbConnected != penStatus.UsbConnected)
                    {
                        this.myPenConnectionStatus.UsbConnected = penStatus.UsbConnected;
                    }

                    this.ConnectedPenHasBT = quanorexHost.GetConnectedPenHasBT();
                    if (!this.ConnectedPenHasBT)
                    {
                        this.BatteryStatus = "-----";
                    }
                }
            }
        }

        /// <summary>
        /// Simply requests a new Bluetooth init thread, which StartInitBTThread ignores while one
        /// is active.
        /// </summary>
        internal void ReInitBT()
        {
            this.StartInitBTThread();
        }

        internal static string GetExecutingApplicationFolder()
        {
            string AssyPath = "";

            AssyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);

            AssyPath = AssyPath.Replace("file:\\", "");

            return AssyPath;
        }

        #region bluetoothFunctions
        /// <summary>
        /// Fills the caller's list with the pens found; a QuanoRexException is reported and the
        /// result is false.
        /// </summary>
        public Boolean PensInRange(ref List<ulong> pens)
        {

            try
            {
                return MainWindow.quanorexHost.SearchForBTPensInRange(ref pens);
            }
            catch (QuanoRexException ex)
            {
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
                return false;
            }

        }

        #region Pen properties
        /// <summary>
        /// Each pen property getter reports a QuanoRexException and returns a dash placeholder
        /// instead of throwing.
        /// </summary>
        public String GetPenModel()
        {
            try
            {
                return MainWindow.quanorexHost.GetConnectedPenModelString();
            }
            catch (QuanoRexException ex)
            {
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
                return "-----";
            }
        }

        public String GetPenVersion()
        {
            try
            {
                return MainWindow.quanorexHost.PenVersionNumber;
            }
            catch (QuanoRexException ex)
            {
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
                return "-----";
            }
        }

        public String GetPenSerialNr()
        {
            try
            {
                return MainWindow.quanorexHost.PenSerialNumber;
            }
            catch (QuanoRexException ex)
            {
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
                return "----";
            }
        }

        /// <summary>
        /// The out value defaults to PRISAREX_NO_BT and changes only when the wrapper call returns
        /// OK; a non-OK status or an exception gives false and leaves that default.
        /// </summary>
        public Boolean GetPenBTStatus(out PrisaRex.PenBTStatus status)
        { 
            status = PrisaRex.PenBTStatus.PRISAREX_NO_BT;
            PrisaRex.PenBTStatus statusTmp;

            try
            {
                statusTmp = PrisaRex.PenBTStatus.PRISAREX_NO_BT;
                var result = PrisaRex.PrisaRexWrapper.GetPenBTStatus(ref statusTmp);
                if (result != PrisaRex.PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    return false;
                }
                status = statusTmp;
            }
            catch (QuanoRexException ex)
            {
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
                return false;
            }
            return true;
        }
        #endregion Pen properties

        /// <summary>
        /// Stops the retry timer and signals the Bluetooth thread, waiting up to 10 seconds for it
        /// to exit so pairing does not overlap Bluetooth setup. It then pairs over USB with a fixed
        /// address and PIN, restores the cursor and restarts the timer; a QuanoRexException is
        /// reported and the result is false.
        /// </summary>
        public Boolean UsbPair()
        {

            try
            {
                Cursor currentCursor = this.Cursor;
                Cursor = System.Windows.Input.Cursors.Wait;
                if (this.chkBtTimer != null) this.chkBtTimer.Stop();

                stopBTInitThread = true;
                dbg_msg.trace("btInitThreadStop Wait...for pairpen");
                btInitThreadStop.WaitOne(10000);

                Boolean paired = MainWindow.quanorexHost.PairPen(0ul, "1234");
                Cursor = currentCursor;
                if (this.chkBtTimer != null) this.chkBtTimer.Start();
                return paired;
            }
            catch (QuanoRexException ex)
            {
                ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                exHandler.ApplicationThreadException(ex);
            }

            return false;
        }

        /// <summary>
        /// Maps each language id to the engine's language name and joins them with commas, for
        /// example ids for X and Y give "X,Y". An empty collection returns true without touching
        /// the host; a host failure is reported through the exception handler and returns false.
        /// </summary>
        public bool SetAbbyyInputLanguages(System.Collections.IEnumerable collection)
        {
            String curLang = "";
            List<int> specLang = new List<int>();
            foreach (int lang in collection)
            {
                curLang += string.Format("{0},", AbbyyLangManager.GetInstance().GetAbbyyLang(lang));
                specLang.Add(lang);
            }


            if (curLang.Length > 0)
            {
                // Removes the trailing comma left by the loop.
                curLang = curLang.Remove(curLang.Length - 1);
            }

            if (curLang.Length > 0)
            {
                if (SetAbbyyInputString(curLang))
                {
                    dbg_msg.trace(string.Format("Abbyy lang set to: {0}", curLang));
                    return true;
                }
                else
                {
                    Exception ex = new Exception(string.Format("Failed to set lang to: {0}", curLang));
                    ThreadExceptionHandler exHandler = new ThreadExceptionHandler();
                    exHandler.ApplicationThreadException(ex);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Only QuanoRexException is caught and turned into false; other exceptions reach the
        /// caller.
        /// </summary>
        private bool SetAbbyyInputString(String inputLanguages)
        {
            try
            {
                quanorexHost.SetLanguage(inputLanguages);
            }
            catch (QuanoRexException quanorexEx)
            {
                dbg_msg.trace(quanorexEx.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing until the host is initialized. Under the profile's abbyy_lock it ensures
        /// the profile has at least one reading language, seeding from the user's input languages,
        /// then sends either that language list (TEXTANDDIGITS) or a fixed engine keyword for the
        /// other listed read modes, and finally pushes the host settings.
        /// </summary>
        public void UpdateReadingLanguage(QuanoRexProfileSettings profile)
        {
            if (quanorexHost.IsInitialized)
            {
                lock (profile.abbyy_lock)
                {
                    if (profile.AbbyyReadingLangs == null)
                    {
                        profile.AbbyyReadingLangs = new List<int>();
                    }

                    if (profile.AbbyyReadingLangs.Count ==0)
                    {
                        profile.AbbyyReadingLangs.AddRange(QuanoRex.Util.UserData.InputLang);
                    }

                    // Read modes not listed send no language string; only the host settings are
                    // refreshed.
                    switch (profile.PenReadMode.Mode)
                    {
                        case ReadMode.QuanoRexReadingMode.TEXTANDDIGITS:
                            this.SetAbbyyInputLanguages(profile.AbbyyReadingLangs);
                            break;
                        case ReadMode.QuanoRexReadingMode.OCRA:
                            this.SetAbbyyInputString("OCRA");
                            break;
                        case ReadMode.QuanoRexReadingMode.E13B:
                            this.SetAbbyyInputString("E13B");
                            break;
                        case ReadMode.QuanoRexReadingMode.DIGITS:
                            this.SetAbbyyInputString("Digits");
                            break;
                        case ReadMode.QuanoRexReadingMode.CMC7:
                            this.SetAbbyyInputString("CMC7");
                            break;
                        case ReadMode.QuanoRexReadingMode.BARCODE:
                            this.SetAbbyyInputString("BARCODE");
                            break;
                    }
                    this.SetPrisaRexHostSettings();
                }
            }
        }

        #endregion bluetoothFunctions
        /// <summary>
        /// FindResource throws ResourceReferenceKeyNotFoundException when the key is missing.
        /// </summary>
        public object GetSettings(String settings)
        {
            return this.FindResource(settings);
        }

        #region Icon handling
        /// <summary>
        /// Disconnected icon unless a pen is connected; when connected, the barcode icon if the
        /// active profile reads barcodes, otherwise the connected icon, which is also used while no
        /// profile is active.
        /// </summary>
        public System.Drawing.Icon GetCurrentConnectedIcon()
        {
            System.Drawing.Icon retVal = BelleNex.Properties.Resources.QuanoRexIconsDisconnected;
            if (this.MyPenConnectionStatus.PenConnected)
            {
                if (ProfileManager.Instance().ActiveProfile != null)
                {
                    if (ProfileManager.Instance().ActiveProfile.PenReadMode.Mode == ReadMode.QuanoRexReadingMode.BARCODE)
                    {
                        retVal = BelleNex.Properties.Resources.QuanoRexIconsBarcode;
                    }
                    else
                    {
                        retVal = BelleNex.Properties.Resources.QuanoRexIconsConnected;
                    }
                }
                else
                {
                    retVal = BelleNex.Properties.Resources.QuanoRexIconsConnected;
                }
            }

            return retVal;
        }
        #endregion Icon handling

        /// <summary>
        /// Text from a plugin client is typed at the cursor only when the client's name equals the
        /// active profile's name, ignoring case; otherwise it is dropped.
        /// </summary>
        void QuanoRexPluginService_textFromClientEvent(String clientName, String text)
        {
            dbg_msg.trace(string.Format("Text from client: {0}", text));
            GenDelegate d = delegate
            {
                if (ProfileManager.Instance().ActiveProfile.Name.ToLower().CompareTo(clientName.ToLower()) == 0)
                    SendTextToCursor(text);            
            };
            Dispatcher.BeginInvoke(d, DispatcherPriority.Send);
        }

        /// <summary>
        /// A failure also ends the first-scan phase. The fail splash (two seconds) and sound honour
        /// the profile flags but are suppressed for pad-triggered scans, and the pad flag is
        /// cleared for the next scan.
        /// </summary>
        private void QuanoRexHost_scanFailEvent()
        {
            dbg_msg.trace("QuanoRexHost_scanFailEvent");
            if (!firstScanSplashShown) { firstScanSplashShown = true; }
            
            this.ScanSplashWindow.HideSplash();
            if (ProfileManager.Instance().ActiveProfile.ShowSplash && !cpadScan)
            {
                this.ScanSplashWindow.Message = scanFailText;
                this.ScanSplashWindow.ShowSplash(false, 2000);
            }

            if (ProfileManager.Instance().ActiveProfile.PlaySound && !cpadScan)
            {
                try
                {
                    failScanSound.Play();
                }
                catch (Exception ex)
                {
                    dbg_msg.trace("Cannot play sound: " + ex.Message);
                }
            }

            cpadScan = false;
 
        }

        /// <summary>
        /// Ending a scan hides the progress splash and re-enables pad button handling.
        /// </summary>
        private void QuanoRexHost_scanStopEvent()
        {
            this.ScanSplashWindow.HideSplash();
            this.atButtonDown = false;
        }

        /// <summary>
        /// True when a connected plugin client's name equals the given name, ignoring case.
        /// </summary>
        private Boolean CheckIfAddOnIsConnected(String name)
        {
            if (pluginService.NumClients > 0)
            {
                IList<QuanoRexClient> clients = pluginService.GetConnectedAddOns();
                foreach (QuanoRexClient client in clients)
                {
                    if (client.Name.ToLower().CompareTo(name.ToLower()) == 0)
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Runs synchronously on the UI thread and returns its result. The default profile is never
        /// launched. When asking, scans are ignored while the question is open, and a refusal makes
        /// the default profile active. Otherwise the profile's add-on executable is started through
        /// the shell if the file exists; a failed start shows a message and returns false, and
        /// exceptions are logged and also give false.
        /// </summary>
        public Boolean TryStartAddOn(String profileName, Boolean askToStart)
        {
                System.Windows.Threading.Dispatcher d = this.Dispatcher;
                RetBoolGenDelegate retBoolGenDel = delegate()
                {               
                    if (profileName != "default")
                    {
                        try
                        {
                            Boolean tryStart = false;
                            if (askToStart)
                            {
                                ignoreScan = true;
                                String startAddonString1 = TextManager.GetInstance().GetText("APP_START_ADD_ON_QUESTION_PART1");
                                String startAddonString2 = TextManager.GetInstance().GetText("APP_START_ADD_ON_QUESTION_PART2");
                                String startAddonString = String.Format("{0} {1}. {2}", startAddonString1, profileName, startAddonString2);

                                MessageBoxResult mbr = System.Windows.MessageBox.Show(startAddonString, "C-Pen Core", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (mbr == MessageBoxResult.Yes)
                                {
                                    tryStart = true;
                                }
                                ignoreScan = false;
                            }
                            else
                            {
                                tryStart = true;
                            }

                            if (!(ProfileManager.Instance().LoadProfile(profileName)).Equals("default"))
                            {
                                if (tryStart)
                                {
                                    QuanoRexProfileSettings cpeprofileSetting = ProfileManager.Instance().LoadProfile(profileName);
                                    if (cpeprofileSetting != null && File.Exists(cpeprofileSetting.AddonAssemblyPath))
                                    {
                                        Boolean success;
                                        dbg_msg.trace(string.Format("TryStartAddOn: {0}", cpeprofileSetting.AddonAssemblyPath));

                                        Process p = new Process();
                                        p.StartInfo.FileName = cpeprofileSetting.AddonAssemblyPath;
                                        p.StartInfo.UseShellExecute = true;
                                        // Returns true only when Process.Start reports that a
                                        // process was started.
                                        success = p.Start();
                                        if (success)
                                        {
                                            return true;
                                        }
                                    }                 
                                    String startAddonFailString = TextManager.GetInstance().GetText("APP_START_ADD_ON_FAIL");
                                    System.Windows.MessageBox.Show(startAddonFailString, "C-Pen Core", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                else
                                {
                                    this.SetDefaultAsActiveProfile();
                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            dbg_msg.trace(string.Format("TryStartAddOn: Exception {0}", ex.Message));
                        }
                    }
                    return false;
                };
                return (Boolean)d.Invoke(retBoolGenDel, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Launches the active profile's add-on without asking, at most once per active profile,
        /// when it is an add-on profile whose client is not connected; if the launch fails the
        /// default profile becomes active. The result is always false, so callers always go on with
        /// their own handling.
        /// </summary>
        internal Boolean startAddOnIfNotStarted()
        {
            if (ProfileManager.Instance().ActiveProfile.IsAddOnProfile && !this.CheckIfAddOnIsConnected(ProfileManager.Instance().ActiveProfile.Name) && this.tryStartAddOn == false)
            {
                this.tryStartAddOn = true;

                if (!TryStartAddOn(ProfileManager.Instance().ActiveProfile.Name, false))
                {
                    SetDefaultAsActiveProfile();
                }
            }
            return false;
        }
        /// <summary>
        /// Asks at most once per active profile whether to start a missing add-on; a profile with
        /// an empty add-on path falls back to the default profile. Returns true only when the user
        /// agreed and the add-on started.
        /// </summary>
        internal Boolean checkIfAskToStartAddOn()
        {
            if (ProfileManager.Instance().ActiveProfile.IsAddOnProfile && !this.CheckIfAddOnIsConnected(ProfileManager.Instance().ActiveProfile.Name))
            {
                if (ProfileManager.Instance().ActiveProfile.AddonAssemblyPath != "")
                {
                    if (this.askToStartAddOn == false)
                    {
                        this.askToStartAddOn = true;
                        return TryStartAddOn(ProfileManager.Instance().ActiveProfile.Name, true);
                    }
                }
                else
                {
                    this.SetDefaultAsActiveProfile();
                }
            }
            return false;
        }

        /// <summary>
        /// Serialized by scanMutex and released in finally. It hides any earlier splash and may
        /// launch the add-on, then shows either the progress splash (if the profile allows it) or,
        /// before the first scan has finished, an initializing splash. That splash is created on
        /// the dispatcher thread because a WPF window belongs to the thread that creates it.
        /// </summary>
        private void QuanoRexHost_scanStartEvent()
        {
            try
            {
                dbg_msg.trace("QuanoRexHost_scanStartEvent");
                scanMutex.WaitOne();
                this.ScanSplashWindow.HideSplash();
                if (!startAddOnIfNotStarted())
                {
                    if (firstScanSplashShown)
                    {
                        this.ScanSplashWindow.Message = scanStartText;
                        if (ProfileManager.Instance().ActiveProfile.ShowSplash)
                        {
                            this.ScanSplashWindow.ShowSplash(false, 3000);
                        }
                    }
                    else
                    {
                        GenDelegate d = delegate
                        {
                            initSplashWindow = new SplashWindow();
                            dbg_msg.trace("QuanoRexHost_scanStartEvent - initSplashWindow created");
                        };
                        this.Dispatcher.Invoke(d, DispatcherPriority.Normal);
                        initSplashWindow.Message = TextManager.GetInstance().GetText("APP_INFO_INITIALIZING");
                        initSplashWindow.ShowSplash(false, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                dbg_msg.trace(string.Format("QuanoRexHost_scanStartEvent: Exception {0}", ex.Message));
            }
            finally
            {
                scanMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Stores the charge as text such as "80%" and the charging flag, informs static listeners
        /// and refreshes the tooltips.
        /// </summary>
        private void QuanoRexHost_batteryStatusEvent(uint remainingCapacity, bool charging)
        {
            dbg_msg.trace("Battery status event");
            this.BatteryStatus = string.Format("{0}%", remainingCapacity);
            this.IsCharging = charging;
            if (MainWindow.batteryStatusEvent != null)
            {
                MainWindow.batteryStatusEvent(this.BatteryStatus);
            }
            this.UpdateToolTipText();
        }

        /// <summary>
        /// The balloon appears only once per run and never while charging.
        /// </summary>
        private void QuanoRexHost_lowBatteryStatusEvent(uint remainingCapacity, bool charging)
        {
            dbg_msg.trace("Low battery status event");
            if (!LowBatteryStatusShownOnce && !charging)
            {
                NotifyLowBattery(remainingCapacity);
                LowBatteryStatusShownOnce = true;
            }
        }

        /// <summary>
        /// Runs host initialization and raises the static init event with the result; the
        /// constructor's subscription makes MainWindow_quanorexHostInitEvent the receiver. Main is
        /// created only afterwards.
        /// </summary>
        public void DoInitQuanoRexHost()
        {
            dbg_msg.trace("DoInitQuanoRexHost start");
            MainWindow.quanorexHostInitEvent(this.InitializeQuanoRexHost());
            dbg_msg.trace("DoInitQuanoRexHost stop");
            main = new Main();
        }

        public Boolean QuietShutDown
        {
            get { return quietShutDown; }
            set { quietShutDown = value; }
        }
        
        /// <summary>
        /// On failure it shows an error unless QuietShutDown is set and queues a shutdown at Send
        /// priority. On success the plugin service starts on its own thread only when the
        /// StartAddOnService setting is on, and the active profile is restored from the settings.
        /// </summary>
        private void MainWindow_quanorexHostInitEvent(Boolean result)
        {
            if (result == false)
            {
                String message = TextManager.GetInstance().GetText("TXT_ERR_MSG_PRISAREX_INIT_FAIL");
                if (!QuietShutDown)
                {
                    System.Windows.MessageBox.Show(message, "C-Pen Core",
                        System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                dbg_msg.trace("Shutdown()");
                GenDelegate d = delegate {
                    System.Windows.Application.Current.Shutdown(); 
                };
                Dispatcher.BeginInvoke(d, DispatcherPriority.Send);
            }
            else
            {
                Thread t;
                ThreadStart del = delegate()
                {
                    this.StartPluginService();
                };

                t = new Thread(del);
                if (CurAppSettings.StartAddOnService)
                {
                    t.Start();
                }
                InitActiveProfile();
            }
        }

        /// <summary>
        /// Activates the profile whose name matches the stored one, ignoring case; an add-on
        /// profile has its add-on launched without asking and falls back to default if that fails.
        /// If nothing ends up active, the default profile is used.
        /// </summary>
        public void InitActiveProfile()
        {
            dbg_msg.trace("InitActiveProfile");
            foreach (QuanoRexProfileSettings setting in ProfileManager.Instance().GetProfiles())
            {
                if (setting.Name.ToLower() == CurAppSettings.EnabledProfileName.ToString().ToLower())
                {
                    ProfileManager.Instance().SetActiveProfile(setting.Name);
                    if (setting.IsAddOnProfile)
                    {
                        if (!TryStartAddOn(setting.Name, false))
                        {
                            SetDefaultAsActiveProfile();
                        }
                    }
                }
            }
            if (ProfileManager.Instance().ActiveProfile == null)
            {
                SetDefaultAsActiveProfile();
            }
        }

        public void SetDefaultAsActiveProfile()
        {
            ProfileManager.Instance().SetActiveProfile("default");
        }

        /// <summary>
        /// Background loop: resets the stop event, uninitializes Bluetooth, then retries
        /// InitBTSupport every 2.5 seconds until it succeeds or stopBTInitThread turns true. On
        /// success it sets the flag itself so a later StartInitBTThread can start again.
        /// BTInitializedEvent is raised once when there are subscribers: in the loop on success, or
        /// in finally when setup stopped or failed. btInitThreadStop is set at the end for the
        /// waiting callers.
        /// </summary>
        private void InitBTThread()
        {
            dbg_msg.trace("InitBTThread start");
            try
            {
                btInitThreadStop.Reset();
                lock (InitBTlocker)
                {
                    quanorexHost.UninitBTSupport();

                }
                this.BtInitialized = false;
                while (!stopBTInitThread)
                {
                    Boolean isInit = false;
                    lock (InitBTlocker)
                    {
                        dbg_msg.trace("InitBTThread: Try to init bt support.");
                        isInit = quanorexHost.InitBTSupport();
                        this.BtInitialized = isInit;
                    }
                    if (isInit == true)
                    {
                        dbg_msg.trace("InitBTThread: bt init OK");
                        stopBTInitThread = true;
                        if (BTInitializedEvent != null)
                        {
                            this.BtInitialized = true;
                            BTInitializedEvent();
                            break;
                        }
                        break;
                    }
                    else
                    {
                        dbg_msg.trace("InitBTThread: bt init fail");
                        Thread.Sleep(2500);
                    }
                }
            }
            catch (Exception ex)
            {
                dbg_msg.trace("InitBTThread exception: " + ex.Message);
            }
            finally
            {
                if (MainWindow.BTInitializedEvent != null && !this.BtInitialized){MainWindow.BTInitializedEvent();}
            }

            btInitThreadStop.Set();

            dbg_msg.trace("InitBTThread stop");
        }

        /// <summary>
        /// Starts a new thread only when stopBTInitThread is true, clearing it under the same lock
        /// so two concurrent callers cannot both start one.
        /// </summary>
        private void StartInitBTThread()
        {
            dbg_msg.trace("StartInitBTThread() - stopBTInitThread = " + stopBTInitThread);
            lock (StartInitBTlocker)
            {
                if (stopBTInitThread)
                {
                    dbg_msg.trace("Starting InitBTThread");
                    stopBTInitThread = false;
                    ThreadStart ts = new ThreadStart(InitBTThread);
                    Thread t = new Thread(ts);
                    t.Start();
                }
            }
        }
        #endregion Event Handlers

        #region C-Pen Host Callbacks
        /// <summary>
        /// Only the release (up != 0) of button id 2 is handled. Unless the profile disables it,
        /// the press acts as a single click at once when barcode-in-GUI is off or double-click mode
        /// is NOTHING; otherwise the first click starts the 400 ms timer and a second click inside
        /// that window marks a double click. Example: clicks at 0 and 250 ms give one double click;
        /// at 0 and 500 ms, two singles. Plugin clients are told about each press either way.
        /// </summary>
        private void QuanoRexHost_buttonClickEvent(byte buttonId, byte up)
        {
            GenDelegate d = delegate
            {
                if (!CurAppSettings.EnableBarcodeInGUI || ProfileManager.Instance().ActiveProfile.ClickClickMode.Mode == DoubleClickMode.DoubleClickBehavior.NOTHING)
                {
                    this.HandleButtonSingleClick();
                }
                else
                {
                    if (this.quanorexButtonTimer.Enabled)
                    {
                        this.quanorexButtonDoubleClick = true;
                    }
                    else
                    {
                        this.quanorexButtonDoubleClick = false;
                        this.quanorexButtonTimer.Start();
                    }
                }
            };

            if (buttonId == 2 && up != 0)
            {
                if (!ProfileManager.Instance().ActiveProfile.DisableButtonHandlingInPrisaRex)
                {
                    this.Dispatcher.BeginInvoke(d, DispatcherPriority.Send);
                }
                GenDelegate d_butTC = delegate
                {
                    if (this.PluginService.NumClients > 0)
                    {
                        this.PluginService.SendButtonDownToClient(ProfileManager.Instance().ActiveProfile.Name);
                    }
                };
                Dispatcher.BeginInvoke(d_butTC, DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// A mouse-pad event marks the next scan as pad-triggered and hides the splash.
        /// </summary>
        private void QuanoRexHost_mousePadEvent()
        {
            dbg_msg.trace("mousePadEvent");
            cpadScan = true;
            ScanSplashWindow.HideSplash();
        }

        /// <summary>
        /// Ignored while a previous pad press is still active (until the scan-stop event). Each pad
        /// button maps to an action on the UI thread: key combinations sent as modifier down, key
        /// down, key up, modifier up; literal characters; profile switches; user strings and URLs
        /// from the settings. Plugin clients also receive the button id.
        /// </summary>
        private void QuanoRexHost_activeButtonEvent(long buttonId)
        {
            dbg_msg.trace("QuanoRexHost_activeButtonEvent");
            if (this.atButtonDown == false)
            {
                this.atButtonDown = true;
                this.cpadScan = true;
                GenDelegate d = delegate
                {
                    switch ((CPadActiveButtons)buttonId)
                    {
                        default:
                            break;
                        #region handleCPadButtons
                        case CPadActiveButtons.TRIM_LEFT:
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(8);
                            CPad.CPadWrapper.KeyUp(8);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.TRIM_RIGHT:
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(46);
                            CPad.CPadWrapper.KeyUp(46);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.TAB:
                            CPad.CPadWrapper.KeyDown(9);
                            CPad.CPadWrapper.KeyUp(9);
                            break;
                        case CPadActiveButtons.ALT_TAB:
                            CPad.CPadWrapper.KeyDown(18);
                            CPad.CPadWrapper.KeyDown(9);
                            CPad.CPadWrapper.KeyUp(9);
                            CPad.CPadWrapper.KeyUp(18);
                            break;
                        case CPadActiveButtons.HELP:
                            this.UserGuideMenuBtn_Click(null, null);
                            break;
                        case CPadActiveButtons.SETTINGS:
                            this.ProfilesMenuBtn_Click(null, null);
                            this.ShowSettingsWindow();
                            break;
                        case CPadActiveButtons.CUT:
                            // Convert.ToInt32 on an uppercase letter gives its character code,
                            // which is used as the key code here.
                            UInt16 key_x = (UInt16)System.Convert.ToInt32('X');
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(key_x);
                            CPad.CPadWrapper.KeyUp(key_x);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.COPY:
                            UInt16 key_c = (UInt16)System.Convert.ToInt32('C');
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(key_c);
                            CPad.CPadWrapper.KeyUp(key_c);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.PASTE:
                            UInt16 key_v = (UInt16)System.Convert.ToInt32('V');
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(key_v);
                            CPad.CPadWrapper.KeyUp(key_v);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.SELECT_ALL:
                            UInt16 key_a = (UInt16)System.Convert.ToInt32('A');
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(key_a);
                            CPad.CPadWrapper.KeyUp(key_a);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.UNDO:
                            UInt16 key_z = (UInt16)System.Convert.ToInt32('Z');
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(key_z);
                            CPad.CPadWrapper.KeyUp(key_z);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.SAVE:
                            UInt16 key_s = (UInt16)System.Convert.ToInt32('S');
                            CPad.CPadWrapper.KeyDown(17);
                            CPad.CPadWrapper.KeyDown(key_s);
                            CPad.CPadWrapper.KeyUp(key_s);
                            CPad.CPadWrapper.KeyUp(17);
                            break;
                        case CPadActiveButtons.F_SLASH:
                            TextToCursor.SendStringWait("{/}");
                            break;
                        case CPadActiveButtons.STAR:
                            TextToCursor.SendStringWait("*");
                            break;
                        case CPadActiveButtons.PLUS:
                            TextToCursor.SendStringWait("{+}");
                            break;
                        case CPadActiveButtons.MINUS:
                            TextToCursor.SendStringWait("-");
                            break;
                        case CPadActiveButtons.SEVEN:
                            TextToCursor.SendStringWait("7");
                            break;
                        case CPadActiveButtons.EIGHT:
                            TextToCursor.SendStringWait("8");
                            break;
                        case CPadActiveButtons.NINE:
                            TextToCursor.SendStringWait("9");
                            break;
                        case CPadActiveButtons.FOUR:
                            TextToCursor.SendStringWait("4");
                            break;
                        case CPadActiveButtons.FIVE:
                            TextToCursor.SendStringWait("5");
                            break;
                        case CPadActiveButtons.SIX:
                            TextToCursor.SendStringWait("6");
                            break;
                        case CPadActiveButtons.ONE:
                            TextToCursor.SendStringWait("1");
                            break;
                        case CPadActiveButtons.TWO:
                            TextToCursor.SendStringWait("2");
                            break;
                        case CPadActiveButtons.THREE:
                            TextToCursor.SendStringWait("3");
                            break;
                        case CPadActiveButtons.UNDERS:
                            TextToCursor.SendStringWait("_");
                            break;
                        case CPadActiveButtons.ZERO:
                            TextToCursor.SendStringWait("0");
                            break;
                        case CPadActiveButtons.HASH:
                            TextToCursor.SendStringWait("#");
                            break;
                        case CPadActiveButtons.LESS:
                            TextToCursor.SendStringWait("<");
                            break;
                        case CPadActiveButtons.GREAT:
                            TextToCursor.SendStringWait(">");
                            break;
                        case CPadActiveButtons.RETURN:
                            TextToCursor.SendStringWait("{ENTER}");
                            break;
                        #region HandleCPadProfiles
                        // Pad profile buttons 1 to 5 select profiles by zero-based index 0 to 4.
                        case CPadActiveButtons.PROFILE_1:
                            ProfileManager.Instance().SetActiveProfileIndex(0);
                            break;
                        case CPadActiveButtons.PROFILE_2:
                            ProfileManager.Instance().SetActiveProfileIndex(1);
                            break;
                        case CPadActiveButtons.PROFILE_3:
                            ProfileManager.Instance().SetActiveProfileIndex(2);
                            break;
                        case CPadActiveButtons.PROFILE_4:
                            ProfileManager.Instance().SetActiveProfileIndex(3);
                            break;
                        case CPadActiveButtons.PROFILE_5:
                            ProfileManager.Instance().SetActiveProfileIndex(4);
                            break;
                        #endregion
                        #region HandleUserDefinedStrings
                        // User-defined pad strings come straight from the application settings.
                        case CPadActiveButtons.USER_1:
                            TextToCursor.SendStringWait(CurAppSettings.CPadUser1);
                            break;
                        case CPadActiveButtons.USER_2:
                            TextToCursor.SendStringWait(CurAppSettings.CPadUser2);
                            break;
                        case CPadActiveButtons.USER_3:
                            TextToCursor.SendStringWait(CurAppSettings.CPadUser3);
                            break;
                        case CPadActiveButtons.USER_4:
                            TextToCursor.SendStringWait(CurAppSettings.CPadUser4);
                            break;
                        case CPadActiveButtons.USER_5:
                            TextToCursor.SendStringWait(CurAppSettings.CPadUser5);
                            break;
                        #endregion
                        #region HandleUserDefinedUrls
                        case CPadActiveButtons.URL_1:
                            OpenBrowser(@"http://www.pen-vendor.example/");
                            break;
                        case CPadActiveButtons.URL_2:
                            OpenBrowser(@"http://translate.google.com/");
                            break;
                        case CPadActiveButtons.URL_3:
                            OpenBrowser(CurAppSettings.CPadURL3);
                            break;
                        case CPadActiveButtons.URL_4:
                            OpenBrowser(CurAppSettings.CPadURL4);
                            break;
                        case CPadActiveButtons.URL_5:
                            OpenBrowser(CurAppSettings.CPadURL5);
                            break;
                    #endregion
                            #endregion
                    };
                };
                this.Dispatcher.BeginInvoke(d, DispatcherPriority.Send);

                if (this.PluginService.NumClients > 0)
                {
                    this.PluginService.ActiveButton(ProfileManager.Instance().ActiveProfile.Name, (int)buttonId);
                }
            }
        }

        /// <summary>
        /// Queued at Send priority and dropped while ignoreScan is set. The first result closes the
        /// initializing splash and pauses one second on the UI thread. The barcode then has scan
        /// rules and the profile separator applied (it gets no hyphen handling), the OK sound plays
        /// unless the scan came from the pad, and the text goes to the active profile's plugin
        /// client, or to the cursor when no client is connected or sending fails.
        /// </summary>
        private void QuanoRexHost_newBarcodeEvent(String newBarcode)
        {
            GenDelegate d = delegate
            {
                try
                {
                    if (!this.ignoreScan)
                    {
                        if (!firstScanSplashShown)
                        {
                            initSplashWindow.Close();
                            System.Threading.Thread.Sleep(1000);
                            firstScanSplashShown = true;
                        }

                        if(MainWindow.CurAppSettings.UseScanRules)
                        {
                            newBarcode = ScanRules.GetInstance().CorrectText(ScanRules.ScanMode.DEFAULT, newBarcode);
                        }

                        newBarcode = this.AppendToText(newBarcode);

                        if (ProfileManager.Instance().ActiveProfile.PlaySound && !cpadScan)
                        {
                            try
                            {
                                okScanSound.Play();
                            }
                            catch (Exception ex)
                            {
                                dbg_msg.trace("Cannot play sound: " + ex.Message);
                            }
                        }

                        if (this.PluginService.NumClients > 0)
                        {
                            if (!this.PluginService.SendTextToClient(ProfileManager.Instance().ActiveProfile.Name, newBarcode))
                            {
                                dbg_msg.trace("SendTextToClients - Failed");
                                this.SendTextToCursor(newBarcode);
                            }
                        }
                        else
                        {
                            this.SendTextToCursor(newBarcode);
                        }
                    }
                }
                catch (Exception ex)
                {
                    dbg_msg.trace(string.Format("QuanoRexHost_newBarcodeEvent: Exception {0}", ex.Message));
                }
            };
            Dispatcher.BeginInvoke(d, DispatcherPriority.Send);
        }

        /// <summary>
        /// A window counts as active when its native handle is the system's foreground window.
        /// </summary>
        private static bool IsActive(System.Windows.Window wnd)
        {
            if (wnd == null) return false;
            return User32.GetForegroundWindow() == new System.Windows.Interop.WindowInteropHelper(wnd).Handle;
        }

        /// <summary>
        /// True when any of this application's WPF windows is in the foreground; used to route text
        /// and button actions differently inside the program.
        /// </summary>
        public static bool IsApplicationActive()
        {
            bool active = false;
            foreach (Object window in System.Windows.Application.Current.Windows)
            {
                if (window is Window)
                {
                    if (MainWindow.IsActive((Window)window))
                    {
                        active = true;
                        break;
                    }
                }
            }
            return active;
        }

        /// <summary>
        /// Like the barcode path but at Normal priority, with PreProcessText handling hyphens, scan
        /// rules and the separator. Without plugin clients, text goes through the CDirect wrapper
        /// when one of this program's windows has focus, otherwise through SendTextToCursor. It
        /// then looks for newly installed voices and, when speech and AutoSpeak are on, speaks the
        /// text on a new thread: blocking synthesis for OS major versions below 6, SpeakText
        /// otherwise.
        /// </summary>
        private void QuanoRexHost_newTextEvent(String newText)
        {
            GenDelegate d = delegate
            {
                try
                {
                    if (!this.ignoreScan)
                    {
                        dbg_msg.trace("QuanoRexHost_newTextEvent");
                        if (!firstScanSplashShown)
                        {
                            dbg_msg.trace("QuanoRexHost_newTextEvent - 1: initSplashWindow=" + initSplashWindow);
                            // Guarded by a null check because the initializing splash exists only
                            // when a scan start has created it.
                            if (initSplashWindow != null)
                                initSplashWindow.Close();
                            firstScanSplashShown = true;
                        }

                        dbg_msg.trace("QuanoRexHost_newTextEvent - 2: " + newText);

                        newText = this.PreProcessText(newText);

                        dbg_msg.trace("QuanoRexHost_newTextEvent - 3: " + newText);

                        if (ProfileManager.Instance().ActiveProfile.PlaySound && !cpadScan)
                        {
                            try
                            {
                                okScanSound.Play();
                            }
                            catch (Exception ex)
                            {
                                dbg_msg.trace("Cannot play sound: " + ex.Message);
                            }
                        }

                        dbg_msg.trace("QuanoRexHost_newTextEvent");

                        if (this.PluginService.NumClients > 0)
                        {
                            dbg_msg.trace("QuanoRexHost_newTextEvent - 4");
                            if (!this.PluginService.SendTextToClient(ProfileManager.Instance().ActiveProfile.Name, newText))
                            {
                                dbg_msg.trace("SendTextToClients - Failed");
                                this.SendTextToCursor(newText);
                            }
                        }
                        else
                        {
                            dbg_msg.trace("QuanoRexHost_newTextEvent - 5");
                            bool toMain = MainWindow.IsApplicationActive();
                            dbg_msg.trace("QuanoRexHost_newTextEvent: toMain = " + toMain);
                            if (toMain)
                            {
                                CDirect.CDirectWrapper.SendTextToCursor(newText);
                            }
                            else
                            {
                                this.SendTextToCursor(newText);
                            }
                        }

                        if (SVOX.SVOXWrapper.Instance().CheckIfNewVoiceInstalled())
                        {
                            this.UpdateTTSVoices();
                        }
                        if(CurAppSettings.TtsEnabledGlobal && BelleNex.Properties.Settings.Default.AutoSpeak == true)
                        {
                            if(oSVersion < 6)
                            {
                                ThreadStart ts = delegate() { this.BlockingSpeakText(newText); };
                                Thread t = new Thread(ts);
                                t.Start();
                            }
                            else
                            {
                                ThreadStart ts = delegate() { this.SpeakText(newText); };
                                Thread t = new Thread(ts);
                                t.Start();
                            }
                        }

                        dbg_msg.trace("QuanoRexHost_newTextEvent End");
                    }
                }
                catch (Exception ex)
                {
                    dbg_msg.trace(string.Format("QuanoRexHost_newTextEvent: Exception {0}", ex.Message));
                }
            };
            Dispatcher.BeginInvoke(d, DispatcherPriority.Normal);
        }

        public bool SpeakText(String newText)
        {
            return SVOX.SVOXWrapper.Instance().SpeakText(newText);
        }

        /// <summary>
        /// Queues the text in the synthesizer and then calls SynthFinish, whose result is returned.
        /// </summary>
        public bool BlockingSpeakText(String newText)
        {
            SVOX.SVOXWrapper.Instance().AddStringToSynth(newText);
            return SVOX.SVOXWrapper.Instance().SynthFinish();
        }

        /// <summary>
        /// Stops speaking, waits half a second, then aborts the synthesizer.
        /// </summary>
        public void AbortCurrentTTS()
        {
            dbg_msg.trace("Abort TTS");
            SVOX.SVOXWrapper.Instance().Abort_Speak();
            System.Threading.Thread.Sleep(500);
            SVOX.SVOXWrapper.Instance().Abort();
        }
        /// <summary>
        /// With RemoveTrailingHyphen on, trailing whitespace is trimmed and one final '-' removed,
        /// for example "exam- " becomes "exam". Scan rules are applied next, and the separator is
        /// appended only when no hyphen was removed, so a word split across lines joins up: "exam-"
        /// then "ple" gives "exam" + "ple\t" when the separator is TAB.
        /// </summary>
        private String PreProcessText(String text)
        {
            Boolean removedTrailingHyphen = false;

            dbg_msg.trace("PreProcessText: ProfileManager.Instance()=" + ProfileManager.Instance());
            if (ProfileManager.Instance().ActiveProfile.RemoveTrailingHyphen)
            {
                if(text != null && text.Length > 0)
                {
                    text = text.TrimEnd();
                    if (text.Length > 0 && '-'.Equals(text[text.Length - 1]))
                    {
                        text = text.Substring(0, text.Length - 1);
                        removedTrailingHyphen = true;
                    }
                }
            }
            dbg_msg.trace("PreProcessText: processed=" + removedTrailingHyphen);

            if (MainWindow.CurAppSettings.UseScanRules)
            {
                text = ScanRules.GetInstance().CorrectText(ScanRules.ScanMode.DEFAULT, text);
            }
            if (!removedTrailingHyphen)
            {
                text = AppendToText(text);
            }

            return text;
        }

        /// <summary>
        /// Empty text sends nothing. CDIRECT uses the wrapper's SendStringWaitExcel call; STANDARD
        /// goes through the host, with a space put in front of text that starts with '/', for
        /// example "/abc" becomes " /abc". OFF, or any other value, sends nothing.
        /// </summary>
        private void SendTextToCursor(String text)
        {
            dbg_msg.trace("SendTextToCursor");
            if (text.Length > 0)
            {
                if (CurAppSettings.CDirect == (int)TextToCursorMethod.CDIRECT)
                {
                    TextToCursor.SendStringWaitExcel(text);
                }
                else if (CurAppSettings.CDirect == (int)TextToCursorMethod.STANDARD)
                {
                    if(text[0]=='/')
                        text = String.Format(" {0}", text);
                    quanorexHost.SendTextToCursor(text);
                }
            }
        }

        /// <summary>
        /// Appends the active profile's separator: TAB adds '\t', SPACE adds ' ', ENTER adds '\n'
        /// (line feed only); NOTHING or any other mode leaves the text unchanged. Example: "abc"
        /// with ENTER gives "abc\n".
        /// </summary>
        private String AppendToText(String text)
        {
            StringBuilder textWithsep = new StringBuilder(text);

            switch (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode)
            {
                case TextStrokeSeparatorMode.TextStrokeSeparator.TAB:
                    textWithsep.Append('\t');
                    break;
                case TextStrokeSeparatorMode.TextStrokeSeparator.SPACE:
                    textWithsep.Append(' ');
                    break;
                case TextStrokeSeparatorMode.TextStrokeSeparator.ENTER:
                    textWithsep.Append('\n');
                    break;
                default:
                    break;
            }

            return textWithsep.ToString();
        }

        /// <summary>
        /// Applying a profile currently means pushing its reading languages and read mode to the
        /// host.
        /// </summary>
        public void ApplyProfileSettings(QuanoRexProfileSettings profile)
        {
            dbg_msg.trace("MainWindow::ApplyProfileSettings()");
            this.UpdateReadingLanguage(profile);
        }

        #region QuanoRexPluginEventHandlers
        /// <summary>
        /// Runs synchronously on the UI thread. It clears both add-on flags so the new profile can
        /// ask or launch once, applies its reading settings, stores its name for the next start and
        /// refreshes the icon, menu selection, tooltips and menu.
        /// </summary>
        private void ProfileManager_activeProfileChangeEvent(QuanoRexProfileSettings activeProfile)
        {
            GenDelegate d = delegate
            {
                dbg_msg.trace("ProfileManager_activeProfileChangeEvent()");
                this.askToStartAddOn = false;
                this.tryStartAddOn = false;
                this.ApplyProfileSettings(activeProfile);
                CurAppSettings.EnabledProfileName = activeProfile.Name;
                if (trayIcon != null)
                {
                    try
                    {
                        trayIcon.Icon = GetCurrentConnectedIcon();
                    }
                    catch (Exception ex)
                    {
                        dbg_msg.traceException(ex);
                    }
                }
                this.selectMenuItemProfile(activeProfile);
                UpdateToolTipText();
                this.RecreateContextMenuStrip(ProfileManager.Instance().GetProfiles());
            };

            this.Dispatcher.Invoke(d, System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion QuanoRexPluginEventHandlers

        /// <summary>
        /// Starts the browser path read from the registry with the quoted URL; if anything fails,
        /// it falls back to starting iexplore.exe through the shell, and an error in that fallback
        /// reaches the caller.
        /// </summary>
        internal static void OpenBrowser(String URL)
        {
            String argument = QuoteArgument(URL);
            try
            {
                System.Diagnostics.Process browser = System.Diagnostics.Process.Start(GetDefaultBrowserPath(), argument);
            }
            catch (Exception ex)
            {
                Process process = new Process();
                process.StartInfo.FileName = "iexplore.exe";
                process.StartInfo.Arguments = argument;
                process.StartInfo.UseShellExecute = true;

                process.Start();
            }
        }

        /// <summary>
        /// Null or empty values are returned unchanged. Double quotes become %22, and trailing
        /// backslashes are doubled so they do not escape the closing quote during Windows
        /// command-line parsing. Example: C:\dir\ becomes "C:\dir\\" including the surrounding
        /// quotes.
        /// </summary>
        private static String QuoteArgument(String value)
        {
            if (String.IsNullOrEmpty(value)) return value;
            String escaped = value.Replace("\"", "%22");
            String trimmed = escaped.TrimEnd('\\');
            escaped = trimmed + new String('\\', (escaped.Length - trimmed.Length) * 2);
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Asks only once ever; the persisted ShowInstructionShown flag is saved before the
        /// question is shown.
        /// </summary>
        private void AskToShowInstructionWMV()
        {
            if (!CurAppSettings.ShowInstructionShown)
            {
                CurAppSettings.ShowInstructionShown = true;
                CurAppSettings.ShowInstructionShown = true;
                CurAppSettings.Save();

                String msg = TextManager.GetInstance().GetText("APP_SHOW_INSTRUCTION_WMV");
                MessageBoxResult mbr = System.Windows.MessageBox.Show(msg, "C-Pen Core", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    this.ShowInstructionWMV();
                }
            }
        }

        /// <summary>
        /// Opens the introduction video from the application folder through the shell if the file
        /// exists; all errors are ignored.
        /// </summary>
        private void ShowInstructionWMV()
        {
            try
            {
                String path = MainWindow.GetExecutingApplicationFolder();
                String fileName = "C-Pen - Introduction video.wmv";
                String filePath = path + "\\" + fileName;
                if (File.Exists(filePath))
                {
                    System.Diagnostics.Process.Start(filePath);
                }
            }
            catch (Exception)
            {
            }
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAboutCPadCtrl();
        }

        /// <summary>
        /// A failure to open the user guide is reported with a localized message.
        /// </summary>
        private void UserGuideMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenBrowser(@"http://www.pen-vendor.example/software/prisarex/usermanuals");
            }
            catch (Exception ex)
            {
                String text = QuanoRex.Util.TextManager.GetInstance().GetText("APP_COULD_NOT_OPEN_USER_GUIDE");
                System.Windows.MessageBox.Show(text, "C-Pen Core", System.Windows.MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        System.Windows.MessageBoxResult.No);
            }
        }
        /// <summary>
        /// Reads the default value of HKCR\http\shell\open\command and takes the first quoted part.
        /// Example: "C:\B\b.exe" -- "%1" splits on '"' into "", C:\B\b.exe, " -- ", %1, "", so
        /// index 1 is the executable. A missing key or an unquoted command throws, which sends
        /// OpenBrowser to its fallback.
        /// </summary>
        private static string GetDefaultBrowserPath()
        {
            string key = @"http\shell\open\command";
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(key, false);
            return ((string)registryKey.GetValue(null, null)).Split(new char[] { '"' })[1];
        }
        #endregion

        public void MainEnableLogging()
        {

        }

        /// <summary>
        /// Hidden key sequences on the menu button. Right Ctrl pressed more than once sets the
        /// logging flag until the 60-second timer clears it. A third B press toggles barcode
        /// support in the GUI, shows a restart notice and resets the counter; the one-second timer
        /// also clears the counter. Any other key clears only the logging flag.
        /// </summary>
        private void MyQuanoRexMenuBtn_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.RightCtrl)
            {
                secretLogKeyCounter++;
                if (secretLogKeyCounter > 1)
                    this.secretLogKeyPressed = true;
                this.secretKeyTimer.Start();
            }
            else if (e.Key == Key.B)
            {
                enableBarcodeCounter++;
                if (enableBarcodeCounter > 2)
                {
                    // The splash window is created through Dispatcher.Invoke so it belongs to the
                    // UI thread.
                    GenDelegate d = delegate
                   {
                       initSplashWindow = new SplashWindow();
                   };
                    this.Dispatcher.Invoke(d, DispatcherPriority.Normal);
                    // The change takes effect only after a restart, as the splash text says.
                    if (!CurAppSettings.EnableBarcodeInGUI)
                    {
                        CurAppSettings.EnableBarcodeInGUI = true;
                        dbg_msg.trace("Enable barcode in GUI");
                        initSplashWindow.Message = TextManager.GetInstance().GetText("Barcode enabled, restart application!");
                    }
                    else
                    {
                        CurAppSettings.EnableBarcodeInGUI = false;
                        dbg_msg.trace("Disable barcode in GUI");
                        initSplashWindow.Message = TextManager.GetInstance().GetText("Barcode disabled, restart application!");
                    }
                    initSplashWindow.ShowSplash(false, 2000);
                    enableBarcodeCounter = 0;
                }

                this.enableBarcodeTimer.Start();
            }

            else this.secretLogKeyPressed = false;
            System.Console.WriteLine("Secret key: secretLogKeyPressed = " + this.secretLogKeyPressed + ", secretLogKeyCounter = " + this.secretLogKeyCounter);
        }

        private void enableBarcodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            enableBarcodeCounter = 0;
        }

        /// <summary>
        /// Clears both hidden-sequence counters and the logging flag once the 60-second window
        /// ends.
        /// </summary>
        private void secretKeyTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.secretLogKeyPressed = false;
            this.secretLogKeyCounter = 0;
            this.enableBarcodeCounter = 0;
            System.Console.WriteLine("Resetting secret key ...");
        }

        /// <summary>
        /// Runs synchronously on the UI thread at Send priority. Yes creates and saves a new
        /// default profile; No shuts the application down without saving profiles.
        /// </summary>
        internal void ShowCannotLoadFileDialog(Exception ex)
        {
            GenDelegate d = delegate
           {
               dbg_msg.trace("MainSettings: Could not read profiles file (" + ex.Message + ")");
               String msg = TextManager.GetInstance().GetText("SETTINGS_COULD_NOT_LOAD");
               QuanoRexMessageBox quanorexMB = new QuanoRexMessageBox(QuanoRexMessageBox.Type.YESNO, msg, "C-Pen Core");
               quanorexMB.ShowDialog();
               QuanoRexMessageBox.ResultType result = quanorexMB.Result;
               if(result == QuanoRexMessageBox.ResultType.YES) 
               {
                   ProfileManager profileManager = ProfileManager.Instance();
                   profileManager.CreateNewProfile("default");
                   profileManager.SaveProfiles();
               }
               else
               {
                   App.TheWindow.SaveAndUnInit(false);
                   dbg_msg.trace("Shutdown()");
                   System.Windows.Application.Current.Shutdown();
               }
           };
            this.Dispatcher.Invoke(d, DispatcherPriority.Send);
        }
        #region SupportButtonHandling
        /// <summary>
        /// The FAQ link is built from the base URL stored in the settings plus a fixed path.
        /// </summary>
        private void SupportLink_Click(object sender, RoutedEventArgs e)
        {
            OpenBrowser(CurAppSettings.QuanoRexBaseUrl + @"/support/faq");
        }
        private void SendSupportMailBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowSupportEmail();
        }
        #endregion

        /// <summary>
        /// Sets QuietShutDown so a later host-init failure shuts down without an error dialog. It
        /// looks up the OCR engine package and launches the starter program with its download
        /// arguments, using Extra1 when present and otherwise a no-restart flag and the package
        /// name; a missing package or any error shows the download-failed message.
        /// </summary>
        public void InstallOCREngine()
        {
            QuietShutDown = true;
            Cursor currentCursor = this.Cursor;
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                QuanoRex.Util.QuanoRexWebComm webComm = new QuanoRex.Util.QuanoRexWebComm(null);

                QuanoRex.Util.ApplicationInfoObject objApp = webComm.GetTalteNixApplicationInfoById("Abbyy_FREngine");
                if (objApp != null)
                {
                    Process process = new Process();
                    process.StartInfo.FileName = MainWindow.GetExecutingApplicationFolder() + "\\JalriNixStarter.exe";
                    if (objApp.Extra1 != null && objApp.Extra1.Length > 0)
                    {
                        process.StartInfo.Arguments = "/di:" + objApp.DownloadURL + " " + objApp.Extra1;
                    }
                    else
                    {
                        process.StartInfo.Arguments = "/di:" + objApp.DownloadURL + " /a:/norestart \"/n:" + objApp.ApplicationName + "\"";
                    }
                    process.Start();
                }
                else
                {
                    System.Windows.MessageBox.Show(TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", System.Windows.MessageBoxButton.OK);
                }
                
            }
            catch (Exception ex)
            {
                dbg_msg.traceException(ex);
                System.Windows.MessageBox.Show(TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", System.Windows.MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread; the selected language string is used directly as
        /// the package id, and the starter program is launched with the download URL, a no-restart
        /// flag and the package name.
        /// </summary>
        public void InstallFreeTTSVoice(String selected_language)
        {
            GenDelegate d = delegate {
            Cursor currentCursor = this.Cursor;
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                QuanoRex.Util.QuanoRexWebComm webComm = new QuanoRex.Util.QuanoRexWebComm(null);

                QuanoRex.Util.ApplicationInfoObject objApp = webComm.GetTalteNixApplicationInfoById(selected_language);
                if (objApp != null)
                {


                    Process process = new Process();
                    process.StartInfo.FileName = MainWindow.GetExecutingApplicationFolder() + "\\JalriNixStarter.exe";
                    process.StartInfo.Arguments = "/di:" + objApp.DownloadURL + " /a:/norestart \"/n:" + objApp.ApplicationName + "\"";
                    process.Start();
                }
                else
                {
                    System.Windows.MessageBox.Show(TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", System.Windows.MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                dbg_msg.traceException(ex);
                System.Windows.MessageBox.Show(TextManager.GetInstance().GetText("TXT_FAILED_TO_DOWNLOAD"), "C-Pen Core", System.Windows.MessageBoxButton.OK);
            }
            };
            Dispatcher.Invoke(d, DispatcherPriority.Normal);
        }
        /// <summary>
        /// True when either the voice folder or the registry key exists; false only when both are
        /// missing. Each branch re-runs both checks.
        /// </summary>
        public Boolean IsFreeVoiceInstalled()
        {
            Boolean isFreeVoiceInstalled = false;
            Boolean isFreeVoice;
            Boolean isRegistry;

            if ((isFreeVoice = IsFreeVoiceFolderPresent()).Equals(true) && (isRegistry = IsFreeVoiceRegistryKeyPresent()).Equals(true))
            {
                isFreeVoiceInstalled = true;
            }
            else if ((isFreeVoice = IsFreeVoiceFolderPresent()).Equals(false) && (isRegistry = IsFreeVoiceRegistryKeyPresent()).Equals(true))
            {
                isFreeVoiceInstalled = true;
            }
            else if ((isFreeVoice = IsFreeVoiceFolderPresent()).Equals(true) && (isRegistry = IsFreeVoiceRegistryKeyPresent()).Equals(false))
            {
                isFreeVoiceInstalled = true;
            }
            else
            {
                isFreeVoiceInstalled = false;
            }
            return isFreeVoiceInstalled;
        }

        /// <summary>
        /// The base path is joined to "common" without a separator, so it must already end with
        /// one.
        /// </summary>
        private Boolean IsFreeVoiceFolderPresent()
        {
            Boolean isInstalled = false;
            String FreeVoicePath = UserData.GetVoicesBasePath() + @"common";
            if (Directory.Exists(FreeVoicePath))
            {
                isInstalled = true;
            }
            else
            {
                isInstalled = false;
            }
            return isInstalled;
        }

        /// <summary>
        /// Only checks that a fixed key under HKLM exists; none of its values are read.
        /// </summary>
        private Boolean IsFreeVoiceRegistryKeyPresent()
        {
            Boolean isRegistry = false;

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\C Technologies\language"))
            {
                if (key != null)
                {
                    isRegistry = true;
                }
                else
                {
                    isRegistry = false;
                }
            }
                return isRegistry;
        }

        /// <summary>
        /// Opens the voice installer as a non-modal window on the UI thread, restoring and
        /// activating it; any error is shown in a message box.
        /// </summary>
        public void OpenFreeTTSVoiceInstaller()
        {
            GenDelegate d = delegate
            {
                try
                {
                    InstallFreeTTSVoice installfreeTTSVoice = new InstallFreeTTSVoice();

                    installfreeTTSVoice.Show();
                    if (installfreeTTSVoice.WindowState == System.Windows.WindowState.Minimized)
                    {
                        installfreeTTSVoice.WindowState = System.Windows.WindowState.Normal;
                    }
                    installfreeTTSVoice.Activate();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            };
            Dispatcher.Invoke(d, DispatcherPriority.Normal);
        }

        /// <summary>
        /// One entry in the language checklist dialog; Check raises PropertyChanged on every set so
        /// a bound checkbox stays in step, and ToString returns Name so the list displays the
        /// language name.
        /// </summary>
        public class LangCheck : System.ComponentModel.INotifyPropertyChanged
        {
            public string Name { get; set; }
            private bool check;
            public bool Check
            {
                get { return check; }
                set
                {
                    check = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Check"));
                    }
                }
            }
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
