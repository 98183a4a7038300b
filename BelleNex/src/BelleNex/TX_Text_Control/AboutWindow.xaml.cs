using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;

namespace BelleNex.TX_Text_Control
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            // GetAboutText supplies the first part, and SetAboutText appends the version and date
            // line and fills the license block.
            SetAboutText(GetAboutText());
            btnUpdate.ToolTip = "Click to update TS/X Editor";
            txtUpdateInfo.Text = "There is a new version of \nTS/X Editor available!";
            // The update controls are always shown here; a caller can hide all three with
            // UpdateButtonVisible.
            UpdateButtonVisible(Visibility.Visible);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            (InputTextHandler()).Equals(true);
            this.Close();
        }

        /// <summary>
        /// Ctrl+Space reveals the input box only when Control is the sole modifier, so
        /// Ctrl+Shift+Space does nothing.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            //only show accelertor when on About Window
            if (((Keyboard.Modifiers == ModifierKeys.Control)) && (e.Key == Key.Space))
            {
                //Open accelerator
                this.txtInput.Visibility = Visibility.Visible;
                this.txtInput.Focus();
                this.txtInput.ToolTip = "Enter secret word";
            }
            //press enter to exit About Window
            if (e.Key == Key.Return)
            {
                (InputTextHandler()).Equals(true);
                // Enter closes the window whatever has focus, just like the OK button.
                this.Close();
            }
        }
            /// <summary>
            /// All spaces are removed before an exact, case-sensitive comparison with a fixed word,
            /// so spaces typed anywhere are ignored but any change of letter case fails.
            /// </summary>
            private bool InputTextHandler()
            {
                string inputText = this.txtInput.Text;
                string noSpaces = inputText.Replace(" ", "");
                string accWord = "secret";
                if (noSpaces.Equals(accWord))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            public void SetAboutText(string aboutText)
            {
                this.textBlockInfo.Text = aboutText + "\n" + GetVersionDateInfo();
                this.aboutTextInfo.Text = GetQuanoRexLicenseText();
            }
            public string GetAboutText()
            {
                string copyrightText = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
                string version;
                string aboutText;
                version = this.GetType().Assembly.GetName().Version.Major.ToString() + "." + this.GetType().Assembly.GetName().Version.Minor.ToString();
                aboutText = ProductName + " " + version;
                aboutText += " " + ((IntPtr.Size == 8) ? "(64-bit)" : "(32-bit)") + "\r\n";
                aboutText += copyrightText;
                return aboutText;
            }

            /// <summary>
            /// The name of the QuanoRex suite product.
            /// </summary>
            public static string ProductName
            {
                get { return "TS/X Editor"; }
            }

            /// <summary>
            /// Reads the entry assembly's version and treats Build as days and Revision as
            /// two-second steps, counted from the start of 2000. For example, a Revision of 1800
            /// adds 3600 seconds and prints as 01:00:00. Revisions above 43199 pass midnight and
            /// move the date forward by a day.
            /// </summary>
            private string GetVersionDateInfo()
            {
                //Version of dll
                Version curVersionNbr = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                // Create a date using January 1 2000 as base, add build number as number of days, and add revision (2 sec resolution) as number of seconds from midnight
                DateTime buildDate = new DateTime(2000, 1, 1).Add(new TimeSpan(Convert.ToInt64(curVersionNbr.Build) * TimeSpan.TicksPerDay + Convert.ToInt64(curVersionNbr.Revision) * TimeSpan.TicksPerSecond * 2));
                //Writing and buildr result to view
                StringBuilder sb = new StringBuilder("Version: ");
                sb.Append(curVersionNbr.Major);
                sb.Append(".");
                sb.Append(curVersionNbr.Minor);
                sb.Append(" ");
                // The date is printed as eight digits, year, month and day, with no separators.
                sb.Append(buildDate.Year.ToString("D4"));
                sb.Append(buildDate.Month.ToString("D2"));
                sb.Append(buildDate.Day.ToString("D2"));
                sb.Append(" ");
                sb.Append(buildDate.Hour.ToString("D2"));
                sb.Append(":");
                sb.Append(buildDate.Minute.ToString("D2"));
                sb.Append(":");
                sb.Append(buildDate.Second.ToString("D2"));
                return sb.ToString();
            }

            private string GetQuanoRexLicenseText()
            {
                return "Copyright (c) 2001-2011 Northwind Devices Ltd and its licensors. All rights reserved.\n“C-Pen” and the “N” logotype are trademarks owned by Northwind Devices Ltd and/or its affiliates. All other trademarks are the property of their respective owners.\nRefer to the separate license agreement accepted at the installation of this software for usage terms and conditions. Notices and additional usage terms and conditions pertaining to third party material included in this software may be found in a “Read Me” filethat came with the installation of this software.\nTranslate powered by Google.";
            }

            /// <summary>
            /// Work is queued on the dispatcher at Normal priority. The starter is launched before
            /// CloseForReal is set and the main window saves and shuts down, so the starter is
            /// already running when this application exits.
            /// </summary>
            private void btnUpdate_Click(object sender, RoutedEventArgs e)
            {
                //Event: Start the installation between the current version and the new available version

                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new GenDelegate(() =>
                    {
                        int pid = Process.GetCurrentProcess().Id;
                        Process exeProcess = new Process();
                        //The starter changes directory to the app directory to start JalriNix.exe with correct startup arguments
                        exeProcess.StartInfo.FileName = Path.GetDirectoryName(System.Windows.Application.ResourceAssembly.Location) + "\\JalriNixStarter.exe";
                        exeProcess.Start();
                        App.TheWindow.CloseForReal = true; //skip the "are you sure you want to close" dialog.
                        App.TheWindow.SaveAndUnInit(false);//without note window check
                        QuanoRex.Util.dbg_msg.trace("Shutdown()");
                        System.Windows.Application.Current.Shutdown();
                    }), DispatcherPriority.Normal);
            }

            /// <summary>
            /// Shows or hides the update button, its more-info button and the notice text as one
            /// group.
            /// </summary>
            public void UpdateButtonVisible(Visibility state)
            {
                this.btnUpdate.Visibility = state;
                this.btnMoreUpdateInfo.Visibility = state;
                this.txtUpdateInfo.Visibility = state;
            }

            private void btnMoreUpdateInfo_Click(object sender, RoutedEventArgs e)
            {
            }
    }
}
