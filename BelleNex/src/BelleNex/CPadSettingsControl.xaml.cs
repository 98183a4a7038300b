/*
 * Links a settings panel to the shared application settings on MainWindow.CurAppSettings. The
 * constructor copies five user fields and three URL fields into text boxes, and each text-change
 * handler writes its box straight back, so the settings object holds whatever is typed with no
 * separate save step. Labels come from the TextManager singleton and are rebuilt whenever
 * MainWindow raises its language-change event. Two buttons open a help page in the browser and a
 * PDF stored beside the executable, showing a localized warning if the PDF cannot be started.
 */
using System;
using System.Web;
using System.Diagnostics;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using WF = System.Windows.Forms;
using System.Windows.Forms.Integration;

using QuanoRex.Util;
using BelleNex;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for CPadSettingsControl.xaml
    /// </summary>
    public partial class CPadSettingsControl : UserControl, ITextManagerInterface
    {

        public QuanoRexProfileSettings Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// Starts as a new instance, so Profile returns a usable object until a caller assigns
        /// null.
        /// </summary>
        private QuanoRexProfileSettings profile = new QuanoRexProfileSettings();
        
        public CPadSettingsControl()
        {
            InitializeComponent();

            // Subscribed before the first UpdateUITexts call so that later language switches
            // relabel the control as well.
            MainWindow.applicationLanguageChangeEvent += new GenDelegate(MainWindow_applicationLanguageChangeEvent);
            UpdateUITexts();

            // Values are loaded after the labels are set. Only URL slots 3 to 5 have boxes here;
            // no box reads or writes a first or second URL setting.
            User1TB.Text = MainWindow.CurAppSettings.CPadUser1;
            User2TB.Text = MainWindow.CurAppSettings.CPadUser2;
            User3TB.Text = MainWindow.CurAppSettings.CPadUser3;
            User4TB.Text = MainWindow.CurAppSettings.CPadUser4;
            User5TB.Text = MainWindow.CurAppSettings.CPadUser5;

            URL3TB.Text = MainWindow.CurAppSettings.CPadURL3;
            URL4TB.Text = MainWindow.CurAppSettings.CPadURL4;
            URL5TB.Text = MainWindow.CurAppSettings.CPadURL5;
        }

        /// <summary>
        /// These EventArgs handlers mirror the TextChangedEventArgs ones further down, and both
        /// write into the same setting. Whichever set the markup wires up, each edit updates
        /// CurAppSettings immediately.
        /// </summary>
        private void User1TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser1 = User1TB.Text;
        }

        private void User2TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser2 = User2TB.Text;
        }

        private void User3TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser3 = User3TB.Text;
        }

        private void User4TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser4 = User4TB.Text;
        }

        private void User5TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser5 = User5TB.Text;
        }





        /// <summary>
        /// URL boxes store their text exactly as typed. No format is enforced here.
        /// </summary>
        private void URL3TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadURL3 = URL3TB.Text;
        }

        private void URL4TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadURL4 = URL4TB.Text;
        }

        private void URL5TB_TextChanged(object sender, EventArgs e)
        {
            MainWindow.CurAppSettings.CPadURL5 = URL5TB.Text;
        }


        /// <summary>
        /// Takes no arguments to match GenDelegate as it is used in the subscription, and only
        /// re-runs the label refresh.
        /// </summary>
        private void MainWindow_applicationLanguageChangeEvent()
        {
            UpdateUITexts();
        }

        /// <summary>
        /// Looks up every label by key on each call, so it can be rerun at any time to show the
        /// current language.
        /// </summary>
        public void UpdateUITexts()
        {
            var tm = TextManager.GetInstance();
            CPadTextBlock.Text = tm.GetText("CPAD_TITLE");
            OpenCPadBtn.Content = tm.GetText("CPAD_OPEN_BTN");
            CPadHelpBtn.Content = tm.GetText("CPAD_HELP_BTN");
            UserButtonsHeader.Text = tm.GetText("CPAD_USER_EXP");
            URLButtonsHeader.Text = tm.GetText("CPAD_URL_EXP");
        }

        private void CPadHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.OpenBrowser("http://www.vendor.example/software/cpadhelp");
        }

        private void OpenCPadBtn_Click(object sender, RoutedEventArgs e)
        {
            
                try
                {
                    // The PDF is expected beside the executable under a fixed file name.
                    // Process.Start hands the path to the shell, which opens it in the viewer
                    // registered for PDF files.
                    Process.Start(MainWindow.GetExecutingApplicationFolder() + "\\C-Pad standard original.pdf");
                }
                catch (Exception) 
                {
                    MessageBox.Show(TextManager.GetInstance().GetText("CPAD_NO_PDF"), 
                        "C-Pen Core", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            
        }

        /// <summary>
        /// Same write-back as the EventArgs overload above, using the WPF TextChanged signature.
        /// </summary>
        private void User1TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser1 = User1TB.Text;
        }

        private void User2TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser2 = User2TB.Text;
        }

        private void User3TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser3 = User3TB.Text;
        }

        private void User4TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser4 = User4TB.Text;
        }

        private void User5TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadUser5 = User5TB.Text;
        }





        private void URL3TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadURL3 = URL3TB.Text;
        }

        private void URL4TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadURL4 = URL4TB.Text;
        }

        private void URL5TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow.CurAppSettings.CPadURL5 = URL5TB.Text;
        }
    }

}
