/*
 * Drives a WPF panel that shows the connected pen's model, serial number, firmware version,
 * battery and Bluetooth state, and lets the user pair over USB and switch autostart, logging and
 * advanced mode. The constructor subscribes to static MainWindow events and to PropertyChanged on
 * the shared PenConnectionStatus, and each of these handlers ends in UpdateUI, UpdateHostBTStatus
 * or UpdateBTStatus. Those methods wrap their work in delegates run on the control's Dispatcher,
 * so handlers raised on other threads change UI elements only on the UI thread. The last status
 * seen is kept in _currConnectionStatus so that a language change can redraw the Bluetooth text
 * without a new event. The logging and advanced-mode switches then offer a restart through a
 * starter executable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using QuanoRex.Util;
using DorvaRel;


namespace BelleNex
{
    /// <summary>
    /// Interaction logic for MyQuanoRexControl.xaml
    /// </summary>
    public partial class MyQuanoRexControl : UserControl, ITextManagerInterface
    {
        /// <summary>
        /// Backing field for ShowLoggingInfo; the setter keeps it in step with the logging panel's
        /// visibility.
        /// </summary>
        bool _loggingInfo;
        /// <summary>
        /// Static, so one lock object is shared by every instance of this control; it keeps
        /// UpdateUI calls from status-change notifications from overlapping.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Last status passed to UpdateBTStatus(PenConnectionStatus); it stays null until the first
        /// UpdateUI run, and until then the parameterless UpdateBTStatus does nothing.
        /// </summary>
        PenConnectionStatus _currConnectionStatus;

        #region Properties

        /// <summary>
        /// Off uses Hidden rather than Collapsed, so the logging panel keeps its layout space while
        /// invisible.
        /// </summary>
        public bool ShowLoggingInfo
        {
            get
            {
                return _loggingInfo;
            }
            set
            {
                _loggingInfo = value;
                if (_loggingInfo)
                {
                    this.LoggingPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    this.LoggingPanel.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to App.TheWindow's status object, so App.TheWindow must already exist when
        /// this control is built.
        /// </summary>
        public MyQuanoRexControl()
        {
            InitializeComponent();

            // The pair button stays hidden until UpdateBTStatus reads a Bluetooth status from a
            // connected pen.
            this.BTPairButton.Visibility = System.Windows.Visibility.Hidden;

            MainWindow.applicationLanguageChangeEvent += new GenDelegate(MainWindow_applicationLanguageChangeEvent);
            MainWindow.batteryStatusEvent += new StringDelegate(MainWindow_batteryStatusEvent);
            MainWindow.BTInitializedEvent += new GenDelegate(MainWindow_BTInitializedEvent);
            App.TheWindow.MyPenConnectionStatus.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(myPenConnectionStatus_PropertyChanged);

            UpdateUITexts();

            // Placeholders that remain until UpdateUI fills in values from a connected pen.
            this.ModelVersionTextBlock.Text = "-----";
            this.SerialTextBlock.Text = "-----";
            this.PenVersionTextBlock.Text = "-----";
        }

        /// <summary>
        /// A language switch rereads every localized text; the parameterless UpdateBTStatus reuses
        /// the stored status, because this event carries none.
        /// </summary>
        private void MainWindow_applicationLanguageChangeEvent()
        {
            UpdateUITexts();
            UpdateAutostartCheckBox();
            UpdateBTStatus();
            UpdateAdvancedModeCheckBox();
        }

        /// <summary>
        /// Pulls each label from the TextManager singleton; field labels get their trailing colon
        /// here rather than from the text table, and the no-connection note gets its brackets here.
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager tm = TextManager.GetInstance();
            this.MV_NoConnectionTextBlock.Text = "(" + tm.GetText("APP_NO_PEN_CONNECTED") + ")";
            this.MyQuanoRexTextBlock.Text = tm.GetText("MYCPEN_TITLE");
            this.PrisaRexSWVTextBlock.Text = tm.GetText("MYCPEN_CORE_SW_VERSION") + ":";
            this.PenModelTextBlock.Text = tm.GetText("MYCPEN_PEN_MODEL") + ":";
            this.PenBatteryTextBlock.Text = tm.GetText("MYCPEN_BAT_STATUS") + ":";
            this.PenSWVersionTextBlock.Text = tm.GetText("MYCPEN_PEN_FW") + ":";
            this.PenSerialTextBlock.Text = tm.GetText("MYCPEN_PEN_SERIAL") + ":";
            this.BTInfoTextBlock.Text = tm.GetText("MYCPEN_BT_STATUS_TITLE") + ":";
            this.HostBTInfoTextBlock.Text = tm.GetText("MYCPEN_HOST_BT_STATUS") + ":";
            this.PenBTInfoTextBlock.Text = tm.GetText("MYCPEN_PEN_BT_STATUS") + ":";
            this.BTPairButton.Content = tm.GetText("MYCPEN_USB_PAIR_BTN");
            this.BTPairButton.ToolTip = tm.GetText("MYCPEN_USB_PAIR_BTN_TOOLTIP");
            // Shows the four-part version of the executing assembly, e.g. 1.2.0.0.
            this.PrisaRexVersionTextBlock.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            SetQuanoRexHostLoggingStatusText();
        }

        /// <summary>
        /// The caption names the action a click will take: the disable text while logging is on,
        /// the enable text while it is off.
        /// </summary>
        private void SetQuanoRexHostLoggingStatusText()
        {
            TextManager tm = TextManager.GetInstance();
            if (MainWindow.CurAppSettings.EnableLogging)
            {
                this.QuanoRexHostLoggingButton.Content = tm.GetText("MYCPEN_LOGGING_BTN_DISABLE");
            }
            else
            {
                this.QuanoRexHostLoggingButton.Content = tm.GetText("MYCPEN_LOGGING_BTN_ENABLE");
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, so the text is set through BeginInvoke at Background
        /// priority; UpdateUI then overwrites it with App.TheWindow.BatteryStatus if a pen is
        /// connected.
        /// </summary>
        void MainWindow_batteryStatusEvent(string str)
        {
            GenDelegate del = delegate
            {
                this.BatteryStatusTextBlock.Text = str;
                UpdateUI();
            };
            this.Dispatcher.BeginInvoke(del, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Refreshes the host Bluetooth line once initialization is reported, then redraws pen
        /// state, whose Bluetooth part depends on the host state.
        /// </summary>
        void MainWindow_BTInitializedEvent()
        {
            UpdateHostBTStatus();
            UpdateUI();
        }

        /// <summary>
        /// Fires once for each property set on the shared status object, so one connect that sets
        /// three flags runs UpdateUI three times, one after another under the lock.
        /// </summary>
        void myPenConnectionStatus_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            QuanoRex.Util.dbg_msg.trace("MyQuanoRexControl Connection status changed: start");
            lock(locker)
            {
                UpdateUI();
            }
            QuanoRex.Util.dbg_msg.trace("MyQuanoRexControl Connection status changed: stop");
        }

        /// <summary>
        /// Uses Dispatcher.Invoke, so the caller blocks until the UI has been updated. A pen counts
        /// as connected only when PenConnected is set and BtConnected or UsbConnected is also set;
        /// otherwise the info panels are dimmed and the battery text is reset.
        /// </summary>
        private void UpdateUI()
        {
            GenDelegate del = delegate {
                PenConnectionStatus ps = App.TheWindow.MyPenConnectionStatus;
                if (ps.PenConnected && (ps.BtConnected || ps.UsbConnected))
                {
                    EnablePenInfoPanels(true);
                    dbg_msg.trace("PenConnected");                  
                    this.ModelVersionTextBlock.Text = App.TheWindow.GetPenModel();
                    this.MV_NoConnectionTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    dbg_msg.trace(string.Format("MyQuanoRexControl serial nr: {0}", this.SerialTextBlock.Text));

                    // One-shot timer (AutoReset false) that reads the serial number and firmware
                    // again 2000 ms after this update; a new timer is created on each connected
                    // update.
                    System.Timers.Timer refreshTimer = new System.Timers.Timer();
                    refreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(refreshTimer_Elapsed);
                    refreshTimer.Interval = 2000;
                    refreshTimer.AutoReset = false;
                    refreshTimer.Start();
                    this.SerialTextBlock.Text = App.TheWindow.GetPenSerialNr();
                    this.PenVersionTextBlock.Text = App.TheWindow.GetPenVersion();
                    this.BatteryStatusTextBlock.Text = App.TheWindow.BatteryStatus;
                }
                else
                {
                    EnablePenInfoPanels(false);
                    this.BatteryStatusTextBlock.Text = "-----";
                }
                // Runs in both branches, and it also stores ps for later language changes.
                UpdateBTStatus(ps);
            };
            this.Dispatcher.Invoke(del);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the reads and text
        /// updates are queued to the Dispatcher.
        /// </summary>
        void refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            GenDelegate sd2 = delegate {
                this.SerialTextBlock.Text = App.TheWindow.GetPenSerialNr();
                this.PenVersionTextBlock.Text = App.TheWindow.GetPenVersion();
            };
            Dispatcher.BeginInvoke(sd2);
        }
                
        /// <summary>
        /// Dims the four pen info panels to half opacity and shows the no-connection note when
        /// disabled; enabling restores full opacity and hides the note.
        /// </summary>
        private void EnablePenInfoPanels(bool enable)
        {
            if (enable)
            {
                this.MV_NoConnectionTextBlock.Visibility = System.Windows.Visibility.Hidden;
                this.PenInfoDockPanel.Opacity = 1.0;
                this.BatteryInfoPanel.Opacity = 1.0;
                this.FWInfoPanel.Opacity = 1.0;
                this.SerialInfoPanel.Opacity = 1.0;
            }
            else
            {
                this.MV_NoConnectionTextBlock.Visibility = System.Windows.Visibility.Visible;
                this.PenInfoDockPanel.Opacity = 0.5;
                this.BatteryInfoPanel.Opacity = 0.5;
                this.FWInfoPanel.Opacity = 0.5;
                this.SerialInfoPanel.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Queued at Background priority, so it runs after dispatcher work already queued at that
        /// level; it shows OK or a localized inactive text depending on
        /// App.TheWindow.BtInitialized, and it enables or disables and dims the Bluetooth panel to
        /// match.
        /// </summary>
        private void UpdateHostBTStatus()
        {
            GenDelegate sd = delegate
            {
                if (App.TheWindow.BtInitialized)
                {
                    this.HostBTStatusTextBlock.Text = "OK";
                    this.BluetoothInfoDockPanel.IsEnabled = true;
                    this.BluetoothInfoDockPanel.Opacity = 1.0;
                }
                else
                {
                    this.HostBTStatusTextBlock.Text = TextManager.GetInstance().GetText("MYCPEN_HOST_BT_INACTIVE");
                    this.BluetoothInfoDockPanel.IsEnabled = false;
                    this.BluetoothInfoDockPanel.Opacity = 0.5;
                }
            };
            this.Dispatcher.BeginInvoke(sd, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Used on language change; it does nothing until UpdateUI has stored a status.
        /// </summary>
        private void UpdateBTStatus()
        {
            if (this._currConnectionStatus != null)
            {
                UpdateBTStatus(this._currConnectionStatus);
            }
        }

        /// <summary>
        /// Stores the status before queuing, so a later parameterless call reuses it. The queued
        /// work first sets the panel to full opacity, then queues a host refresh that runs after it
        /// and can dim the panel again when host Bluetooth is not initialized.
        /// </summary>
        private void UpdateBTStatus(DorvaRel.PenConnectionStatus penStatus)
        {
            this._currConnectionStatus = penStatus;
            GenDelegate sd = delegate {
                this.BluetoothInfoDockPanel.Opacity = 1.0;

                UpdateHostBTStatus();

                TextManager tm = TextManager.GetInstance();
                if (penStatus.PenConnected)
                {
                    // Only an initial value for the out argument; what is shown comes from the
                    // value GetPenBTStatus writes when it returns true.
                    PrisaRex.PenBTStatus btStatus = PrisaRex.PenBTStatus.PRISAREX_NO_BT;
                    if (App.TheWindow.GetPenBTStatus(out btStatus))
                    {
                    	dbg_msg.trace("Connected pen BT status:");

                        // Shown before the switch; only the connected and no-Bluetooth cases hide
                        // it again, so it stays visible when the pen is paired here but not
                        // connected, paired elsewhere or unpaired.
                        this.BTPairButton.Visibility = System.Windows.Visibility.Visible;

                        switch (btStatus)
                        {
                            case PrisaRex.PenBTStatus.PRISAREX_CONNECTED:
                            	dbg_msg.trace("PRISAREX_CONNECTED");
                                this.PenBTStatusTextBlock.Text = tm.GetText("MYCPEN_PEN_BT_CONNECTED");
                                this.BTPairButton.Visibility = System.Windows.Visibility.Hidden;
                                break;
                            case PrisaRex.PenBTStatus.PRISAREX_NO_BT:
                            	dbg_msg.trace("PRISAREX_NO_BT");
                                this.PenBTStatusTextBlock.Text = tm.GetText("MYCPEN_PEN_BT_NOT_AVAILABLE");
                                this.BTPairButton.Visibility = System.Windows.Visibility.Hidden;
                                this.BluetoothInfoDockPanel.Opacity = 0.5;
                                break;
                            case PrisaRex.PenBTStatus.PRISAREX_PAIRED_WITH_ME:
                            	dbg_msg.trace("PRISAREX_PAIRED_WITH_ME");
                                this.PenBTStatusTextBlock.Text = tm.GetText("MYCPEN_PEN_PAIRED_NOT_CONNECTED");
                                break;
                            case PrisaRex.PenBTStatus.PRISAREX_PAIRED_WITH_OTHER:
                            	dbg_msg.trace("PRISAREX_PAIRED_WITH_OTHER");
                                this.PenBTStatusTextBlock.Text = tm.GetText("MYCPEN_PEN_OTHER_HOST");
                                break;
                            case PrisaRex.PenBTStatus.PRISAREX_UNPAIRED:
                                // An unpaired pen starts a pairing attempt at once, queued at
                                // Normal priority so it runs ahead of pending Background work;
                                // each refresh that finds an unpaired pen queues an attempt.
                                StartPairViaUsbThread();                            	
                            	dbg_msg.trace("PRISAREX_UNPAIRED");
                                this.PenBTStatusTextBlock.Text = tm.GetText("MYCPEN_PEN_UNPAIRED");
                                
                                break;
                            // An unlisted status value leaves the status text as it was.
                            default:
                                return;
                        }
                    }
                    else
                    {
                        // The status could not be read, so the text shows the placeholder and the
                        // pair button keeps its current visibility.
                        this.PenBTStatusTextBlock.Text = "-----";
                    }
                }
                else
                {
                    this.PenBTStatusTextBlock.Text = tm.GetText("APP_NO_PEN_CONNECTED");
                }

            };
            this.Dispatcher.BeginInvoke(sd, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Pairs only while a pen is connected; otherwise it asks the user to connect one and tries
        /// only after OK. A failed pairing reinitializes host Bluetooth and refreshes the host
        /// line, and UpdateUI runs after any attempt.
        /// </summary>
        private void USBPair_Click(object sender, RoutedEventArgs e)
        {            
            if (App.TheWindow.MyPenConnectionStatus.PenConnected)
            {
                if (!App.TheWindow.UsbPair())
                {
                    App.TheWindow.ReInitBT();
                    UpdateHostBTStatus();
                }
                UpdateUI();
            }
            else
            {
                string message = TextManager.GetInstance().GetText("APP_USBPAIR_NO_PEN_CONNECTED_MESSAGE");
                string caption = TextManager.GetInstance().GetText("APP_USBPAIR_NO_PEN_CONNECTED_CAPTION");
                QuanoRexMessageBox window = new QuanoRexMessageBox(QuanoRexMessageBox.Type.OKCANCEL, message, caption);
                window.ShowDialog();

                // Connection is checked again after the dialog closes, because a pen may have been
                // connected while it was open.
                if (QuanoRexMessageBox.ResultType.OK == window.Result && App.TheWindow.MyPenConnectionStatus.PenConnected)
                {
                    if (!App.TheWindow.UsbPair())
                    {
                        App.TheWindow.ReInitBT();
                        UpdateHostBTStatus();
                    }
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Queues the pairing on the Dispatcher; the UsbPair result picks a success or failure
        /// message, shown in a splash for 5000 ms, and an exception shows the failure message.
        /// </summary>
        private void StartPairViaUsbThread()
        {
            GenDelegate sd = delegate {
                try
                {
                QuanoRex.Util.dbg_msg.trace("StartPairViaUsbThread start");
                SplashWindow splash = new SplashWindow();
                if (App.TheWindow.UsbPair())
                    splash.Message = TextManager.GetInstance().GetText("MYCPEN_PAIR_OK");
                else
                    splash.Message = TextManager.GetInstance().GetText("MYCPEN_PAIR_FAIL");
                splash.ShowSplash(true, 5000);
                    QuanoRex.Util.dbg_msg.trace("StartPairViaUsbThread end");
                }
                catch (System.Exception)
                {
                    SplashWindow splash = new SplashWindow();
                    splash.Message = TextManager.GetInstance().GetText("MYCPEN_PAIR_FAIL");
                    splash.ShowSplash(true, 5000);
                }
            };
            this.Dispatcher.BeginInvoke(sd, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checkbox states are reread each time the control becomes visible, so registry or mode
        /// changes made while it was hidden show up.
        /// </summary>
        private void MyQuanoRexControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                UpdateAutostartCheckBox();
                UpdateAdvancedModeCheckBox();
            }
        }

        /// <summary>
        /// Autostart counts as on when the Windows Run registry key holds a non-empty value under
        /// the same name AutostartCheckBox_Click writes; a null or empty value means off.
        /// </summary>
        internal void UpdateAutostartCheckBox()
        {
            TextManager tm = TextManager.GetInstance();
            // check registry for autostart
            String regAutostart = QuanoRex.Util.Util.GetRegistryKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", "PrisaRex");
            this.AutostartCheckBox.Content = tm.GetText("MYCPEN_AUTOSTART_ENABLED");
            if (regAutostart != null && regAutostart.Length > 0)
            {
                this.AutostartCheckBox.IsChecked = true;
            }
            else
            {
                this.AutostartCheckBox.IsChecked = false;
            }
        }

        internal void UpdateAdvancedModeCheckBox()
        {
            TextManager tm = TextManager.GetInstance();
            this.AdvancedModeCheckBox.Content = tm.GetText("TXT_ADVANCED_MODE");
            this.AdvancedModeCheckBox.IsChecked = MainWindow.IsAdvancedMode;
        }

        /// <summary>
        /// Checking writes a path to the Run key; unchecking, or a null IsChecked, deletes that
        /// value.
        /// </summary>
        private void AutostartCheckBox_Click(object sender, RoutedEventArgs e)
        {
            TextManager tm = TextManager.GetInstance();
            if (this.AutostartCheckBox.IsChecked.HasValue && (bool)this.AutostartCheckBox.IsChecked)
            {
                DirectoryInfo thisExeDir = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // The stored path is the folder of the executing assembly plus a separator and the
                // executable name, so the executable is expected next to this assembly.
                string filename = thisExeDir.FullName + System.IO.Path.DirectorySeparatorChar + "JalriNix.exe";
                QuanoRex.Util.Util.WriteRegistryKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", "PrisaRex", filename);
            }
            else
            {
                QuanoRex.Util.Util.DeleteRegistryKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", "PrisaRex");
            }
        }

        /// <summary>
        /// Flips both logging flags together and updates the button caption, then offers a restart.
        /// The new settings stay even when the user answers no.
        /// </summary>
        private void LoggingButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggle changes
                if (MainWindow.CurAppSettings.EnableLogging)
                {
                    MainWindow.CurAppSettings.EnableQuanoRexHostDBG = false;
                    MainWindow.CurAppSettings.EnableLogging = false;                   
                }
                else
                {
                    MainWindow.CurAppSettings.EnableQuanoRexHostDBG = true;
                    MainWindow.CurAppSettings.EnableLogging = true;
                }
                
                SetQuanoRexHostLoggingStatusText();

                TextManager tm = TextManager.GetInstance();
                string message = tm.GetText("MYCPEN_LOGGING_RESTART_Q");
                string caption = tm.GetText("MYCPEN_LOGGING_RESTART_Q_CAP");

                QuanoRexMessageBox window = new QuanoRexMessageBox(QuanoRexMessageBox.Type.YESNO, message, caption);
                window.ShowDialog();

                QuanoRexMessageBox.ResultType result = window.Result;
                if (QuanoRexMessageBox.ResultType.YES == result)
                {
                    // Settings are saved before the starter launches and the app shuts down.
                    App.TheWindow.SaveAndUnInit();
                    dbg_msg.trace("Shutdown()");
                    // A failed launch is only traced; shutdown goes ahead anyway.
                    try
                    {
                        System.Diagnostics.Process starterProcess = new System.Diagnostics.Process();
                        starterProcess.StartInfo.FileName = MainWindow.GetExecutingApplicationFolder() + System.IO.Path.DirectorySeparatorChar + "JalriNixStarter.exe";
                        starterProcess.Start();
                    }
                    catch (Exception ex)
                    {
                        dbg_msg.trace(ex.ToString());
                    }
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                dbg_msg.trace(ex.ToString());
            }
        }

        private void AdvancedModeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // One assignment sets both the static flag and the stored setting; the cast needs
            // IsChecked to hold a value.
            MainWindow.IsAdvancedMode = MainWindow.CurAppSettings.AdvancedMode = (bool)this.AdvancedModeCheckBox.IsChecked;

            TextManager tm = TextManager.GetInstance();
            string message = tm.GetText("TXT_RESTART_Q");
            string caption = "C-Pen Core";

            // Same restart sequence as the logging button: save and uninit, launch the starter,
            // shut down.
            QuanoRexMessageBox window = new QuanoRexMessageBox(QuanoRexMessageBox.Type.YESNO, message, caption);
            window.ShowDialog();

            QuanoRexMessageBox.ResultType result = window.Result;
            if (QuanoRexMessageBox.ResultType.YES == result)
            {
                App.TheWindow.SaveAndUnInit();
                dbg_msg.trace("Shutdown()");
                try
                {
                    System.Diagnostics.Process starterProcess = new System.Diagnostics.Process();
                    starterProcess.StartInfo.FileName = MainWindow.GetExecutingApplicationFolder() + System.IO.Path.DirectorySeparatorChar + "JalriNixStarter.exe";
                    starterProcess.Start();
                }
                catch (Exception ex)
                {
                    dbg_msg.trace(ex.ToString());
                }
                Application.Current.Shutdown();
            }            
        }

        /// <summary>
        /// Shared handler for the diagnostic checkboxes: every click reads all eight and sends the
        /// full set in one call. The call's argument order differs from the order in which the
        /// boxes are read.
        /// </summary>
        private void ChkBoxIsaac_Click(object sender, RoutedEventArgs e)
        {
            bool imgRes = (bool)ChkBoxIsaacImgRes.IsChecked ? true : false;
            bool matrixFile = (bool)ChkBoxIsaacMatrixToFile.IsChecked ? true : false;
            bool rgbBmpToFile = (bool)ChkBoxIsaacRgbBmpToFile.IsChecked ? true : false;
            bool monoBmpToFile = (bool)ChkBoxIsaacMonoBmpToFile.IsChecked ? true : false;
            bool postScanLogging = (bool)ChkBoxIsaacPostScanLogg.IsChecked ? true : false;
            bool autoAec = (bool)ChkBoxIsaacAutoAEC.IsChecked ? true : false;
            bool tinyFont = (bool)ChkBoxIsaacTinyFont.IsChecked ? true : false;
            bool bigHiRes = (bool)ChkBoxIsaacBigHiRes.IsChecked ? true : false;

            PrisaRex.PrisaRexWrapper.SetPrisaRexHostSettings(postScanLogging, monoBmpToFile, rgbBmpToFile, matrixFile,
                imgRes, autoAec, tinyFont, bigHiRes);
        }
    }
}
