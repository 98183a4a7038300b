/*
 * Modal go-to dialog where the user picks a page or a section and types a number for it. The
 * choice comes back through Number and IsSection once Go sets DialogResult to true. The caller
 * sets MaxPages and MaxSections beforehand. Typed text is limited to numeric characters and capped
 * at the matching maximum as it changes, and Go stays enabled only while the text parses as an
 * integer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    /// <summary>
    /// Interaction logic for GoTo.xaml
    /// </summary>
    public partial class GoTo : Window
    {
        /// <summary>
        /// Holds the last text that parsed; while the box is empty it keeps its previous value.
        /// </summary>
        public int Number { get; private set; }
        public bool IsSection { get; private set; }
        /// <summary>
        /// Upper bounds used by the cap in txtNumber_TextChanged; both stay 1 until the caller sets
        /// them.
        /// </summary>
        public int MaxPages { get; set; }
        public int MaxSections { get; set; }


        public GoTo()
        {
            InitializeComponent();

            MaxPages = 1;
            MaxSections = 1;
            Number = 1;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the page item raises lstPage_Selected, so the dialog opens in page mode
            // with the matching label.
            lstPage.IsSelected = true;
        }

        private void lstPage_Selected(object sender, RoutedEventArgs e)
        {
            IsSection = false;
            lblWhat.Content = "Page:";
        }

        private void lstSection_Selected(object sender, RoutedEventArgs e)
        {
            IsSection = true;
            lblWhat.Content = "Section:";
        }

        private void buttonGo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private bool OnlyNumericChars(string str)
        {
            foreach (char c in str)
            {
                if (!char.IsNumber(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Null or empty text stays empty, so the parse after it fails and Go is disabled.
        /// Otherwise the number is capped at max, e.g. max 12 and "40" gives "12". Text that
        /// Convert.ToInt32 rejects, such as a value too large for int, falls back to "1".
        /// </summary>
        private string CheckValue(int max, string text)
        {
            if (text == null) 
                return "";

            if (text == "")
                return "";

            int value = 1;

            try
            {
                value = Math.Min(max, Convert.ToInt32(text));
            }
            catch { }

            return value.ToString();
        }

        private void txtNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text when any character in it is not
            // numeric.
            e.Handled = !OnlyNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        private void txtNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Detached while Text is rewritten below, since that assignment would otherwise
            // re-enter this handler.
            txtNumber.TextChanged -= new TextChangedEventHandler(txtNumber_TextChanged);

            if (IsSection)
                txtNumber.Text = CheckValue(MaxSections, txtNumber.Text);
            else
                txtNumber.Text = CheckValue(MaxPages, txtNumber.Text);

            try
            {
                Number = Convert.ToInt32(txtNumber.Text);
                buttonGo.IsEnabled = true;
            }
            catch (System.FormatException)
            {
                buttonGo.IsEnabled = false;
            }

            txtNumber.TextChanged += new TextChangedEventHandler(txtNumber_TextChanged);
        }

        private void txtNumber_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void txtNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an empty box is reset to 1 on leaving, with the handler detached so the cap
            // does not run.
            if (txtNumber.Text != "")
                return;

            txtNumber.TextChanged -= new TextChangedEventHandler(txtNumber_TextChanged);
            txtNumber.Text = "1";
            Number = 1;
            txtNumber.TextChanged += new TextChangedEventHandler(txtNumber_TextChanged);
        }
    }
}
