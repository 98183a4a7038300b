namespace BelleNex
{
    using System.Windows.Controls;
    using QuanoRex.Util;

    /// <summary>
    /// About page.
    /// </summary>
    public partial class AboutControl : UserControl, ITextManagerInterface
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AboutControl class.
        /// </summary>
        public AboutControl()
        {  
            // The named text blocks exist only after InitializeComponent, which UpdateUITexts
            // depends on.
            InitializeComponent();
            // This static event subscription keeps the about page alive and updates it on every
            // language change; nothing removes the handler.
            MainWindow.applicationLanguageChangeEvent += new GenDelegate(this.MainWindow_applicationLanguageChangeEvent);
            this.UpdateUITexts();
        }
        #endregion Constructors 

        #region Methods

        /// <summary>
        /// Handles the applicationLanguageChangeEvent event of the MainWindow control.
        /// </summary>
        private void MainWindow_applicationLanguageChangeEvent()
        {
            this.UpdateUITexts();
        }

        /// <summary>
        /// Updates the UI texts.
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager tm = TextManager.GetInstance();

            QuanoRexAboutHeaderTextBlock.Text = tm.GetText("ABOUT_TITLE");
            AboutTextHeader.Text = tm.GetText("ABOUT_TEXT_HEADER");
            AboutText.Text = tm.GetText("ABOUT_TEXT");
        }

        #endregion Methods 
    }
}
