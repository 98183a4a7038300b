/*
 * A WPF splash window shows a message and hides itself after a delay. Show calls are posted to the
 * window's dispatcher, where each one sets the delay, copies Message into the text block, starts a
 * System.Timers.Timer and sets the OK button's visibility. When the timer fires, its handler posts
 * a stop and a hide back to the dispatcher, so the window is hidden, not closed. Message must be
 * set before a show call for the text to appear.
 */
using System;
using System.Windows;
using QuanoRex.Util;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window, ITextManagerInterface
    {
        /// <summary>
        /// Delay in milliseconds; the constructor sets it to 2000.
        /// </summary>
        private int showSplashMilisec;        // How long to show splash   
        System.Timers.Timer showTimer;
        private string message;
        
        /// <summary>
        /// Once the timer exists, setting this also changes its interval, so a show call's delay
        /// applies to the next Start.
        /// </summary>
        public int ShowSplashMilisec
        {
            get { return showSplashMilisec; }
            set
            {
                showSplashMilisec = value;
                if (showTimer!=null)
                    showTimer.Interval = showSplashMilisec;
                
            }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public SplashWindow()
        {
            InitializeComponent();
            UpdateUITexts();
            showTimer = new System.Timers.Timer();
            showTimer.Elapsed += new System.Timers.ElapsedEventHandler(showTimer_Elapsed);
            showSplashMilisec = 2000;
            showTimer.Interval = showSplashMilisec;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #region ITextManagerInterface Members

        /// <summary>
        /// Only the OK button's caption is localized, looked up in TextManager by key.
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager txtMgr = TextManager.GetInstance();
            OK_btn.Content = txtMgr.GetText("TXT_BUTTON_OK");
            
            
        }

        /// <summary>
        /// Touches the control directly, so it must run on the window's UI thread.
        /// </summary>
        public void SetSplashInfoText()
        {
            SplashInfoText.Text = message;
        }

        public void SetStartupLocation(WindowStartupLocation location)
        {
            WindowStartupLocation = location;
        }

        #endregion

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the work is posted to the
        /// dispatcher. The timer auto-resets by default, and stopping it keeps it from hiding the
        /// window again every interval.
        /// </summary>
        void showTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            GenDelegate cmd = delegate()
            {
                showTimer.Stop();
                HideSplash();
            };
            this.Dispatcher.BeginInvoke(cmd, System.Windows.Threading.DispatcherPriority.Normal);
        }

        public void ShowSplash(bool showOKBtn,int millisec)
        {
            GenDelegate cmd = delegate()
            {
            try
            {
                // A millisec of zero or less makes the timer reject the interval; the exception is
                // caught and traced below, and nothing after this line runs.
                ShowSplashMilisec = millisec;
                SplashInfoText.Text = message;                 
                // A window that is not active keeps its visibility, so a hidden splash stays
                // hidden and the button check below is skipped, though the timer still starts.
                if (IsActive)
                    this.Visibility = Visibility.Visible;
                showTimer.Start();
                if (Visibility == Visibility.Visible)
                {
                    if (showOKBtn)
                    {
                        OK_btn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        OK_btn.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch(Exception ex)
            {
                QuanoRex.Util.dbg_msg.traceException(ex);
            }
            };
            this.Dispatcher.BeginInvoke(cmd, System.Windows.Threading.DispatcherPriority.Normal);
        }

        public void ShowSplashTXControl(bool showOKBtn, int millisec)
        {
            GenDelegate cmd = delegate()
            {
                try
                {
                    ShowSplashMilisec = millisec;
                    SplashInfoText.Text = message;
                    if (IsActive)
                        this.Visibility = Visibility.Visible;
                    showTimer.Start();

                    // Unlike ShowSplash, this calls Show, so a window that was never displayed
                    // appears.
                    Show(); // show splash
                    if (Visibility == Visibility.Visible)
                    {
                        if (showOKBtn)
                        {
                            OK_btn.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            OK_btn.Visibility = Visibility.Hidden;
                        }
                    }
                }
                catch (Exception ex)
                {
                    QuanoRex.Util.dbg_msg.traceException(ex);
                }
            };
            this.Dispatcher.BeginInvoke(cmd, System.Windows.Threading.DispatcherPriority.Normal);
        }


        public void HideSplash()
        {
            GenDelegate cmd = delegate()
            {
                this.Visibility = Visibility.Hidden;
            };
            // Send priority with Invoke runs the hide synchronously; called from the timer's
            // posted delegate it is already on the UI thread.
            this.Dispatcher.Invoke(cmd, System.Windows.Threading.DispatcherPriority.Send);
            
        }

        /// <summary>
        /// Only this button closes the window; the timer path merely hides it.
        /// </summary>
        private void OK_btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            
        }
    }
}
