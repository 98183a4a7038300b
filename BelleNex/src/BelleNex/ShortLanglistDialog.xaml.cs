using System.Windows;
using System.Windows.Controls;
using QuanoRex.Util;


namespace BelleNex
{
    /// <summary>
    /// ShortLangListDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShortLangListDialog : Window, ITextManagerInterface
    {
        public ShortLangListDialog()
        {
            // Named controls exist only after this call, so UpdateUITexts must follow it.
            InitializeComponent();
            // set ui texts
            UpdateUITexts();
        }

        /// <summary>
        /// Close event handler. close dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region ITextManagerInterface members

        /// <summary>
        /// Texts come from TextManager by key. This must run after InitializeComponent, because the
        /// named controls are assigned there.
        /// </summary>
        public void UpdateUITexts()
        {
			langLabel.Content = TextManager.GetInstance().GetText( "OCRSET_AVAILLANGS" );
			closeBtn.Content = TextManager.GetInstance().GetText( "TXT_BUTTON_DONE" );
			ShortLangListWnd.Title = TextManager.GetInstance().GetText( "TXT_ADD_REMOVE_LANG" );
        }
        #endregion
    }
}
