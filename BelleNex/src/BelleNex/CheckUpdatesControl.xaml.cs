/*
 * Shows a title text block that is filled from the shared TextManager when the control is built,
 * and refilled each time MainWindow raises its static language-change event, so the title follows
 * the current UI language.
 */
using System.Windows.Controls;
using QuanoRex.Util;

namespace BelleNex
{
    public partial class CheckUpdatesControl : UserControl, ITextManagerInterface
    {
        public CheckUpdatesControl()
        {
            InitializeComponent();

            MainWindow.applicationLanguageChangeEvent += new GenDelegate(MainWindow_applicationLanguageChangeEvent);

            UpdateUITexts();
        }

        private void MainWindow_applicationLanguageChangeEvent()
        {
            UpdateUITexts();
        }

        public void UpdateUITexts()
        {
            TextManager txtMngr = TextManager.GetInstance();
            CheckUpdatesTextBlock.Text = txtMngr.GetText("CHECK_UPDATES_TITLE");
        }
    }
}
